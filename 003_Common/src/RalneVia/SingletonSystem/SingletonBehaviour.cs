/*
 * Unity behaviour that also serves as a Singleton, with an empty OnClear.
 */
using UnityEngine;

namespace RalneVia.SingletonSystem
{
	public class SingletonBehaviour : DJBehaviour, Singleton
	{

		public void OnClear()
		{
		}
	}
}
