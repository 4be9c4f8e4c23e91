/*
 * Debug helper that, on each left mouse press, logs every UI raycast hit under the cursor.
 */
using System.Collections.Generic;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Utilities
{
	public class ClickTracer : DJBehaviour
	{
		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				Debug.Log("Mouse Down");

				var eventData = new PointerEventData(EventSystem.current);
				eventData.position = Input.mousePosition;

				var list = new List<RaycastResult>();
				EventSystem.current.RaycastAll(eventData, list);

				Debug.Log("Hits:");

				foreach (var result in list)
				{
					// Logs each hit's depth and hierarchy path, and passes the hit object as
					// context so that selecting the log entry highlights it in the editor.
					Debug.Log(result.depth + ": " + result.gameObject.GetHierarchyPath()
						, result.gameObject);
				}
			}
		}
	}
}
