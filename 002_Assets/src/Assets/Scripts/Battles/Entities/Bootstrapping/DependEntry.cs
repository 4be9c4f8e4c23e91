/*
 * Pairs a BootstrapId with a GameObject callback; both are set once in the constructor and are
 * read-only outside the class.
 */
using System;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.Bootstrapping
{
	public class DependEntry
	{
		public BootstrapId			Id			{ get; private set; }
		public Action<GameObject>	Callback	{ get; private set; }

		public DependEntry(BootstrapId id, Action<GameObject> callback)
		{
			this.Id = id;
			this.Callback = callback;
		}
	}
}
