/*
 * Builds a GameObject's scene path by walking up through its parents.
 */
using System.Text;
using UnityEngine;

namespace RalneVia.Utils
{
	public static class GameObjectExtensions
	{
		public static string GetHierarchyPath(this GameObject go)
		{
			var builder   = new StringBuilder();
			var separator = "";
			while (true)
			{
				// Each ancestor name is inserted at the front. For example, Hand under Arm under
				// Root gives "Root/Arm/Hand", and a root object gives just its name.
				builder.Insert(0, separator);
				builder.Insert(0, go.name);

				if (go.transform.parent == null) break;

				separator = "/";
				go        = go.transform.parent.gameObject;
			}

			return builder.ToString();
		}
	}
}
