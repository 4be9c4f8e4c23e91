using UnityEngine;

namespace Assets.Scripts.Utilities.ScriptableValues
{
	/// <summary>
	/// This is a array wrapper for scriptable objects.
	/// It is a generic that has lots of types, int, string, enums, etc... It is not a starting point,
	/// it is meant to take something like an int (or string, or enum) and be wrapped to get this to work. See below for examples.
	/// 
	/// How to add: duplicate ScriptableIntArray.cs (changcing the refernce also to this type)
	/// Add the CreateAssetMenu(filename = "MenuName", menuName = "Data/MenuName") to the new class file
	/// Create the asset in the "Assets" folder
	/// Right-click (yes, in the ASSETS folder) and create a new "Data/MenuName"
	/// </summary>
	public abstract class ScriptableArray<T> : ScriptableValue<T[]> where T : Object
	{
		/// <summary>
		/// Linear scan that returns the first element whose name matches exactly, or null when
		/// nothing matches. A null Value array throws.
		/// </summary>
		public T FindByName(string thingName)
		{
			foreach (var v in Value)
			{
				if (v.name == thingName)
				{
					return v;
				}
			}
			return null;
		}
	}
}
