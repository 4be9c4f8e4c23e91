/*
 * Fixes SimpleReorderableList to GameObject elements in a concrete serializable class with no
 * added members.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utilities.Properties
{
	[Serializable]
	public class Reorderable_GameObject : SimpleReorderableList<GameObject>
	{

	}
}
