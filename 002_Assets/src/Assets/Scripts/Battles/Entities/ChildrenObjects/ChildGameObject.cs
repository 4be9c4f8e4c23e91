/*
 * Empty marker component that adds nothing beyond DJBehaviour.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.ChildrenObjects
{
	public class ChildGameObject : DJBehaviour
	{

	}
}
