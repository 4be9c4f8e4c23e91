// Stand-in for UniWebView (global namespace): a component that keeps the page it was asked to load and whether it is shown; no page is fetched or drawn.
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebView : MonoBehaviour
{
	public RectTransform ReferenceRectTransform { get; set; }
	public string Url { get; private set; }
	public bool Shown { get; private set; }
	public void Load(string url, bool skipEncoding = false, string readAccessURL = null) { Url = url; }
	public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f) { Shown = true; return true; }
}
