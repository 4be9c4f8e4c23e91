/*
 * Closes UnityEvent over GameObject in a concrete serializable class, so Unity can store and show
 * it as a field.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utilities
{
	[Serializable]
	public class UnityEvent_GameObject : UnityEvent<GameObject>
	{

	}
}
