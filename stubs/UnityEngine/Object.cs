// Stand-in for the Unity engine (UnityEngine.Object): plain objects with Unity's destroy and null semantics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// DontSaveInBuild (16) and DontUnloadUnusedAsset (32), which Unity defines, are missing here,
	/// though DontSave (52) and HideAndDontSave (61) keep Unity's values, which include those bits.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		internal bool destroyed;
		internal bool destroyQueued;

		public virtual string name { get; set; }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return instanceId; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a)) { return IsNull(b); }
			return !IsNull(b) && ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) { Engine.Invoke(t, () => Destroy(obj)); } }
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.destroyQueued) { return; }
			obj.destroyQueued = true;
			Engine.QueueDestroy(obj);
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) { Engine.DestroyNow(obj); } }
		/// <summary>
		/// allowDestroyingAssets is ignored here, so assets are destroyed like any object; Unity
		/// refuses to destroy an asset unless this is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// An object that is not a root moves its whole root into the DontDestroyOnLoad scene
			// here; Unity, given an object that is not a root GameObject or a component on one,
			// only logs a warning.
			if (go != null) { go.transform.root.gameObject.scene = SceneManager.DontDestroyOnLoadScene; }
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Clone(original, parent, worldPositionStays, null);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, new Pose(position, rotation));
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, new Pose(position, rotation));
		}
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in GameObject.All.ToArray())
			{
				if (!go.activeInHierarchy) { continue; }
				if (type.IsInstanceOfType(go)) { found.Add(go); }
				found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)));
			}
			found.AddRange(ScriptableObject.Loaded.Where(type.IsInstanceOfType));
			return found.ToArray();
		}
	}

	internal struct Pose
	{
		public Vector3 position;
		public Quaternion rotation;
		public Pose(Vector3 p, Quaternion r) { position = p; rotation = r; }
	}

	/// <summary>Copies a GameObject with its children and its components' serialized fields, remapping references inside the copy.</summary>
	internal static class Cloner
	{
		public static Object Clone(Object original, Transform parent, bool worldPositionStays, Pose? pose)
		{
			if (original == null) { throw new ArgumentException("The Object you want to instantiate is null."); }
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				CopyFields(so, copy, new Dictionary<object, object>());
				copy.name = so.name + "(Clone)";
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject root = CopyTree(source, map);
			root.name = source.name + "(Clone)";
			foreach (var pair in map) { if (pair.Key is Component c) { CopyFields(c, pair.Value, map); } }
			if (parent != null) { root.transform.SetParent(parent, worldPositionStays); }
			if (pose.HasValue) { root.transform.position = pose.Value.position; root.transform.rotation = pose.Value.rotation; }
			else if (parent == null || worldPositionStays) { root.transform.position = source.transform.position; }
			root.Activate();
			return original is GameObject ? (Object)root : (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, activeSelfValue = source.activeSelf };
			map[source] = copy;
			if (source.transform is RectTransform rect)
			{
				var copyRect = (RectTransform)copy.AddComponentSilently(typeof(RectTransform));
				copyRect.sizeDelta = rect.sizeDelta; copyRect.anchorMin = rect.anchorMin; copyRect.anchorMax = rect.anchorMax; copyRect.pivot = rect.pivot;
			}
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) { continue; }
				Component cc = copy.AddComponentSilently(c.GetType());
				map[c] = cc;
				if (c is Behaviour b) { ((Behaviour)cc).enabledValue = b.enabled; }
			}
			foreach (Transform child in source.transform)
			{
				CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		/// <summary>As Unity's serializer leaves them: serialized strings, arrays, lists and [Serializable] class fields are never null.</summary>
		internal static void FillSerializedDefaults(object target, int depth = 0)
		{
			// Nested [Serializable] fields are filled only four levels deep here (depth 0 to 3);
			// Unity's serializer goes to a depth of ten.
			for (Type t = target.GetType(); depth < 4 && t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) { continue; }
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || f.GetValue(target) != null) { continue; }
					Type ft = f.FieldType;
					object value = null;
					if (ft == typeof(string)) { value = ""; }
					else if (ft.IsArray && ft.GetArrayRank() == 1) { value = Array.CreateInstance(ft.GetElementType(), 0); }
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { value = Activator.CreateInstance(ft); }
					else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
						&& ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						value = Activator.CreateInstance(ft);
						FillSerializedDefaults(value, depth + 1);
					}
					if (value != null) { f.SetValue(target, value); }
				}
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform)) { continue; }
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) { continue; }
					object value = f.GetValue(from);
					if (!IsSerializedValue(value)) { continue; }
					f.SetValue(to, CopyValue(value, map));
				}
			}
		}

		/// <summary>An object of a class Unity does not serialize (neither [Serializable] nor an engine type) is not copied: the copy keeps its own.</summary>
		static bool IsSerializedValue(object value)
		{
			if (value == null || value is string || value is Object || value is Delegate || value is Array || value is IList) { return true; }
			Type type = value.GetType();
			return type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) { return false; }
			// Unity's serializer leaves out delegates and collections other than arrays and lists: a copy keeps its own.
			Type ft = f.FieldType;
			if (typeof(Delegate).IsAssignableFrom(ft) || typeof(IDictionary).IsAssignableFrom(ft)
				|| (ft.IsGenericType && typeof(IEnumerable).IsAssignableFrom(ft) && ft.GetGenericTypeDefinition() != typeof(List<>))) { return false; }
			return f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.DeclaringType.Namespace?.StartsWith("UnityEngine") == true;
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) { return value; }
			object mapped;
			if (map.TryGetValue(value, out mapped)) { return mapped; }
			if (value is Object || value is Delegate) { return value; }
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) { copy.SetValue(CopyValue(array.GetValue(i), map), i); }
				return copy;
			}
			Type type = value.GetType();
			if (value is IList list && type.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object o in list) { copy.Add(CopyValue(o, map)); }
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute)) && !type.IsGenericType
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				(value as Events.UnityEventBase)?.CopyPersistent((Events.UnityEventBase)copy, map);
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute)) && type.IsValueType)
			{
				// A serialized struct (a row of an array, say): its references inside the copy are remapped as well.
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(value);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
