using UnityEngine;

namespace Assets.Scripts.Utilities
{
	public static class DrawUtils
	{
		/// <summary>
		/// Draws the outline of a box in the scene view for the given number of seconds
		/// </summary>
		public static void DrawBox(Vector2 center, Vector2 size, float seconds)
		{
			// Corners run counter-clockwise from bottom-left. A center of (0,0) and a size of
			// (2,4) give a = (-1,-2) and c = (1,2).
			Vector2 half = size / 2;
			Vector2 a = center - half;
			Vector2 b = new Vector2(center.x + half.x, center.y - half.y);
			Vector2 c = center + half;
			Vector2 d = new Vector2(center.x - half.x, center.y + half.y);
			Debug.DrawLine(a, b, Color.white, seconds);
			Debug.DrawLine(b, c, Color.white, seconds);
			Debug.DrawLine(c, d, Color.white, seconds);
			Debug.DrawLine(d, a, Color.white, seconds);
		}
	}
}
