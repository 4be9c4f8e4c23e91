// Stand-in for the Unity engine (Transform, RectTransform): a plain hierarchy with local and world positions.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> Children = new List<Transform>();
		// The hierarchy is not a field Instantiate copies: a copy made without a parent is a root.
		[System.NonSerialized] Transform parentValue;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		/// <summary>
		/// The stub never sets this when the transform moves, so it changes only when assigned;
		/// Unity sets it to true on any change.
		/// </summary>
		public bool hasChanged { get; set; }

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
		public Transform root { get { return parentValue == null ? this : parentValue.root; } }
		public int childCount { get { return Children.Count; } }
		public Transform GetChild(int index) { return Children[index]; }
		public IEnumerator GetEnumerator() { return Children.ToArray().GetEnumerator(); }

		/// <summary>Unity turns an object's Transform into a RectTransform when a UI component is added to it.</summary>
		internal RectTransform ToRectTransform()
		{
			var rt = new RectTransform { gameObject = gameObject, name = name, localPosition = localPosition, localRotation = localRotation, localScale = localScale, awoken = awoken };
			rt.parentValue = parentValue;
			if (parentValue != null) { parentValue.Children[parentValue.Children.IndexOf(this)] = rt; }
			rt.Children.AddRange(Children);
			foreach (Transform child in Children) { child.parentValue = rt; }
			gameObject.components[gameObject.components.IndexOf(this)] = rt;
			return rt;
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			Quaternion worldRotation = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			parentValue?.Children.Remove(this);
			parentValue = p;
			p?.Children.Add(this);
			if (worldPositionStays) { position = world; rotation = worldRotation; }
			if (!wasActive && gameObject.activeInHierarchy) { gameObject.Activate(); }
			else if (wasActive && !gameObject.activeInHierarchy) { gameObject.Deactivate(); }
		}
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentValue) { if (t == p) { return true; } } return false; }
		public void DetachChildren() { foreach (Transform c in Children.ToArray()) { c.SetParent(null); } }
		public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.Children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (parentValue == null) { return; }
			parentValue.Children.Remove(this);
			parentValue.Children.Insert(Mathf.Clamp(index, 0, parentValue.Children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				current = current?.Children.FirstOrDefault(c => c.name == part);
			}
			return current;
		}
		public Transform FindChild(string n) { return Find(n); }

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.FromToRotation(Vector3.forward, value); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return rotation * Vector3.Scale(lossyScale, v); }
		public void Translate(Vector3 t) { Translate(t, Space.Self); }
		public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.Self ? rotation * t : t; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		/// <summary>
		/// The forward axis is turned straight onto the target with no world-up constraint, so the
		/// roll can differ from Unity, which keeps the up axis toward Vector3.up.
		/// </summary>
		public void LookAt(Vector3 target) { rotation = Quaternion.FromToRotation(Vector3.forward, target - position); }
		public void LookAt(Transform target) { LookAt(target.position); }
		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// offsetMin and offsetMax are kept apart from sizeDelta and anchoredPosition here; in
		/// Unity, setting either side updates the others.
		/// </summary>
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}
		/// <summary>
		/// This sets sizeDelta directly, which matches Unity only when the anchors on that axis
		/// coincide.
		/// </summary>
		public void SetSizeWithCurrentAnchors(Axis axis, float size) { sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size); }
		public enum Axis { Horizontal, Vertical }
	}
}
