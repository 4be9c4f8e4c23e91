// Stand-in for the Unity engine (GameObject, Component, Behaviour): components on objects with Unity's activation rules.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		Scene sceneValue;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) { AddComponent(t); }
		}
		internal GameObject(string name, bool live)
		{
			this.name = name;
			sceneValue = SceneManager.GetActiveScene();
			All.Add(this);
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub; Unity throws when a tag that is not
		/// defined in the project is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public Scene scene
		{
			get { return transform.parent != null ? transform.root.gameObject.scene : sceneValue; }
			internal set { sceneValue = value; }
		}
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) { return; }
			bool was = activeInHierarchy;
			activeSelfValue = value;
			if (!was && activeInHierarchy) { Activate(); }
			else if (was && !activeInHierarchy) { Deactivate(); }
		}

		/// <summary>Awake and OnEnable for every component of this active object and its active children that has not had them.</summary>
		internal void Activate()
		{
			if (!activeInHierarchy) { return; }
			foreach (Component c in components.ToArray()) { Engine.Awaken(c); }
			foreach (Component c in components.ToArray()) { if (c is Behaviour b && b.enabled) { Engine.Enable(b); } }
			foreach (Transform child in transform.Children.ToArray()) { child.gameObject.Activate(); }
		}

		internal void Deactivate()
		{
			foreach (Transform child in transform.Children.ToArray()) { if (child.gameObject.activeSelf) { child.gameObject.Deactivate(); } }
			foreach (Component c in components.ToArray()) { if (c is Behaviour b) { Engine.Disable(b); } }
			foreach (Component c in components.ToArray()) { if (c is MonoBehaviour m) { m.StopAllCoroutines(); } }
		}

		internal Component AddComponentSilently(Type type)
		{
			if (type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || type.Name == "Canvas")
			{
				if (!(transform is RectTransform)) { transform = transform.ToRectTransform(); }
				if (type == typeof(RectTransform)) { return transform; }
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Cloner.FillSerializedDefaults(c);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
				{
					if (t != null && GetComponent(t) == null) { AddComponentSilently(t); }
				}
			}
			return c;
		}

		public Component AddComponent(Type type)
		{
			Component c = AddComponentSilently(type);
			if (activeInHierarchy)
			{
				Engine.Awaken(c);
				if (c is Behaviour b && b.enabled && !c.destroyed) { Engine.Enable(b); }
			}
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy) { return new Component[0]; }
			var found = new List<Component>(GetComponents(type));
			foreach (Transform child in transform.Children) { found.AddRange(child.gameObject.GetComponentsInChildren(type, includeInactive)); }
			return found.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>()); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		/// <summary>
		/// This stub walks up through inactive objects as well. Unity's GetComponentInParent
		/// without an includeInactive argument returns only components on active GameObjects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) { return c; }
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		/// <summary>
		/// includeInactive is ignored here, so inactive parents always contribute. Unity leaves out
		/// components on inactive GameObjects unless includeInactive is true.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			for (Transform t = transform; t != null; t = t.parent) { found.AddRange(t.gameObject.GetComponents<T>()); }
			return found.ToArray();
		}

		/// <summary>
		/// options is never passed on, so RequireReceiver has no effect here. In Unity,
		/// RequireReceiver makes a message that no component receives log an error.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (Component c in components.ToArray()) { if (c is MonoBehaviour m) { Engine.Message(m, methodName, value); } }
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			SendMessage(methodName, value, options);
			foreach (Transform child in transform.Children.ToArray()) { child.gameObject.BroadcastMessage(methodName, value, options); }
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/")) { return All.FirstOrDefault(g => g.activeInHierarchy && g.transform.parent == null && g.name == name.Split('/')[0])?.transform.Find(name.Substring(name.IndexOf('/') + 1))?.gameObject; }
			return All.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return All.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return All.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
		/// <summary>
		/// This stub gives the new object only its Transform, named after the enum value. Unity
		/// also adds a MeshFilter, a MeshRenderer and a collider matching the shape.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Component : Object
	{
		internal bool awoken;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject == null ? base.name : gameObject.name; } set { if (gameObject == null) { base.name = value; } else { gameObject.name = value; } } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return gameObject.TryGetComponent(out component); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { gameObject.GetComponents(results); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentInChildren(type, includeInactive); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { gameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObject.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return gameObject.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		internal bool started;
		internal bool onEnabled;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) { return; }
				enabledValue = value;
				if (gameObject == null || !gameObject.activeInHierarchy) { return; }
				if (value) { Engine.Awaken(this); Engine.Enable(this); }
				else { Engine.Disable(this); }
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; } }
	}
}
