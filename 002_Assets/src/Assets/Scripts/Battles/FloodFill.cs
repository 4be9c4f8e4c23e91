using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles
{
	/// <summary>
	/// The lit area of influence around a tower: a disc of Radius around this object, baked again when it moves or the terrain changes.
	/// </summary>
	public class FloodFill : DJBehaviour
	{
		[SerializeField]
		private float radius;

		public float Radius
		{
			get { return radius; }
			set { radius = value; }
		}

		/// <summary>
		/// Values as of the last Bake. Later Radius changes take effect only after Bake runs again.
		/// </summary>
		public Vector2 BakedCenter { get; private set; }

		public float BakedRadius { get; private set; }

		public void Bake()
		{
			BakedCenter = transform.position;
			BakedRadius = radius;

			// The lit area is also where the area's collider reaches (what placement in the area of influence tests)
			CircleCollider2D area = GetComponent<CircleCollider2D>();
			if (area != null)
			{
				area.radius = radius;
			}
		}
	}
}
