using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	/// <summary>
	/// Called for every step of a simulated missile: where it is, whether it jumped (teleported) and what it hit.
	/// </summary>
	public delegate void SampleCallback(int sample, Vector2 position, bool jump, List<RaycastHit2D> hits);
}
