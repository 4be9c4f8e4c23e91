/*
 * Holds the pair of territory objects for one team, its own side and the other side. It fetches
 * each object's `Renderer` on first request and keeps it for later calls.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Placement
{
	public partial class PlacementLocations : DJBehaviour
	{
		public GameObject Mine
		{
			get
			{
				return this.mine;
			}
		}

		public GameObject Theirs
		{
			get
			{
				return this.theirs;
			}
		}

		public Renderer MyRenderer
		{
			get
			{
				// Unity's null check also treats a destroyed renderer as missing, so the renderer
				// is fetched again from `mine` in that case.
				if (this.myRenderer == null)
				{
					this.myRenderer = this.mine.GetComponent<Renderer>();
				}
				return this.myRenderer;
			}
		}

		public Renderer TheirRenderer
		{
			get
			{
				if (this.theirRenderer == null)
				{
					this.theirRenderer = this.theirs.GetComponent<Renderer>();
				}
				return this.theirRenderer;
			}
		}

		private Renderer myRenderer;

		private Renderer theirRenderer;

		[SerializeField]
		private GameObject mine;

		[SerializeField]
		private GameObject theirs;
	}
}
