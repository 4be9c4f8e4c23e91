/*
 * Base class that forwards its required ScrollRect's value-changed events to the abstract
 * OnScroll. It subscribes in Start and removes the listener in OnDestroy if the ScrollRect still
 * exists.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public abstract partial class ScrollHandler : DJUIBehaviour {
	[ComponentRef]
	protected ScrollRect scrollRect;

	public System.Action<Vector2> OnScrollEvent;

	protected abstract void OnScroll(Vector2 position);

	protected override void Start() {
		base.Start();
		scrollRect.onValueChanged.AddListener(OnScroll);
	}

	protected override void OnDestroy() {
		if (scrollRect) {
			scrollRect.onValueChanged.RemoveListener(OnScroll);
		}
	}
}
