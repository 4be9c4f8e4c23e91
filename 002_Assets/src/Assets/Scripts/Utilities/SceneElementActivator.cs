using Assets.Scripts.Battles;
using Assets.Scripts.SceneElements;
using UnityEngine;
using Activator = Assets.Scripts.Utilities.Activating.Activator;

namespace Assets.Scripts.Utilities
{
	public partial class SceneElementActivator : RalneVia.DJBehaviour
	{
		[SerializeField] private SceneElementReference[] references;

		private GameObject[] refsAsGos;

		/// <summary>
		/// References are resolved on the first Request only and reused afterwards.
		/// </summary>
		public void Request(bool active)
		{
			if (refsAsGos == null)
			{
				refsAsGos = SceneElements.SceneElements.Get(references);
			}
			Activator.Request(this, refsAsGos, active);
		}
		/// <summary>
		/// Before any Request, refsAsGos is still null here.
		/// </summary>
		public void EndRequest()
		{
			Activator.EndRequest(this, refsAsGos);
		}

		private void Start()
		{

		}

		/// <summary>
		/// Need to not do anything if the App is quitting we don't care anymore and we're just
		/// rudely trying to remove our references
		/// </summary>
		void OnDestroy()
		{
			// While the app is closing, the release is skipped.
			if (!App.Closing)
			{
				Activator.EndRequest(this, refsAsGos);
			}
		}
	}
}
