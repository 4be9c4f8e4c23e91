using System.Linq;
using Assets.Scripts.Utilities;
using RalneVia.DJLogging;
using UnityEngine;

/// <summary>
/// This is a scriptable object singleton that targets the first created instance if you don't already
/// have a reference.
/// 
/// Example:
/// public class A : SingletonScriptableObject<A>
/// {
/// }
/// 
/// Will fetch the first type named A class regardless of how many SOs derive from it
/// 
/// https://gamedevelopment.tutsplus.com/tutorials/making-a-throwaway-game-with-unity-scriptable-objects-and-mecanim--cms-24639
/// </summary>
public abstract class SingletonScriptableObject<T> : DJScriptableObject where T : DJScriptableObject
{
	private static T _instance;
	public static T Instance
	{
		get
		{
			// Unity's null check, so a destroyed instance is also reloaded.
			if (!_instance)
			{
				// Loads every T under Resources/Data/Settings and keeps the first one. The order
				// among several assets is not fixed.
				_instance = Resources.LoadAll<T>("Data/Settings/").FirstOrDefault();
			}

			// The assert runs on every access, not only after a load.
			DJLog.Assert(_instance != null, "Could not get instance of type %. Make sure you have a % asset in \"Assets/Resources/Data/Settings\".", typeof(T), typeof(T));

			return _instance;
		}
	}
}
