/*
 * Changes the shop title as the horizontal scroll passes section dividers and fires the section's
 * event.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Events;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;

public class ShopScrollHandler : ScrollHandler {
    [SerializeField] private DividerInfo[] dividers = null;
    [SerializeField] private LocalizedTextSetter titleLabel = null;
    [SerializeField] private ContentId defaultContentId = null;
    [SerializeField] private UnityEvent OnDefaultShow = null;

    /// <summary>
    /// Start is a coroutine here: the scroll reset waits until the end of the first frame, after
    /// layout and rendering.
    /// </summary>
    protected IEnumerator Start() {
        base.Start();
        yield return new WaitForEndOfFrame();
        scrollRect.horizontalNormalizedPosition = 0;
    }

    protected override void OnScroll(Vector2 position) {
        if(OnScrollEvent != null) OnScrollEvent(position);
        // Scans from the last divider back; the first one found with world x below zero wins. With
        // dividers ordered left to right, if dividers 0 and 1 have both passed, index 1 is chosen.
        for(int i = dividers.Length-1; i >= 0; i--) {
            if(dividers[i].Transform.position.x < 0) {
                titleLabel.ContentId = dividers[i].ContentId;
                // Fires on every scroll event while that section is current, not only when it
                // changes.
                if(dividers[i].OnShow != null) dividers[i].OnShow.Invoke();
                return;
            }
        }
        // No divider has passed, so the default title and event apply.
        titleLabel.ContentId = defaultContentId;
        if(OnDefaultShow != null) OnDefaultShow.Invoke();
    }

    /// <summary>
    /// One section marker: its transform, its title and the event fired while it is current.
    /// </summary>
    [Serializable]
    public struct DividerInfo {
        public Transform Transform;
        public ContentId ContentId;
        public UnityEvent OnShow;
    }
}
