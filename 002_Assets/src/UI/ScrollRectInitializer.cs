using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small convenience class that is used to set the ScrollRect widget's normalized
/// position to the top of the scroll area on instantiation in scenes.
/// 
/// This behavior is generally desired, except in rare cases such as this:
///   PlayerCardView's CardFace.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectInitializer : MonoBehaviour {

    private ScrollRect scrollRect;

    void Start() {
        scrollRect = GetComponent<ScrollRect>();
        // A vertical normalized position of 1 is the top of the content and 0 the bottom.
        scrollRect.verticalNormalizedPosition = 1;
    }
}
