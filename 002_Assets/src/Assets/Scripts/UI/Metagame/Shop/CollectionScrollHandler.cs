/*
 * Switches the collection header between the collection text and the to-be-found text as the
 * horizontal scroll view moves.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using UnityEngine;

public class CollectionScrollHandler : ScrollHandler {
    [SerializeField] private Transform notFoundContentDivider = null;
    [SerializeField] private Transform lockedContentDivider = null;
    [SerializeField] private LocalizedTextSetter collectionLabel = null;
    [SerializeField] private ContentId collectionContent = null;
    [SerializeField] private ContentId toBeFoundContent = null;

    protected override void Start() {
        base.Start();
        // Starts the view scrolled fully to the left.
        scrollRect.horizontalNormalizedPosition = 0;
    }
    protected override void OnScroll(Vector2 position) {
        if(OnScrollEvent != null) OnScrollEvent(position);
        // Counts as at the end only when scrolled fully right and at least one divider is active,
        // so a list without those sections keeps the collection title.
        bool atEnd = scrollRect.horizontalNormalizedPosition >= 1f && (notFoundContentDivider.gameObject.activeInHierarchy || lockedContentDivider.gameObject.activeInHierarchy);
        // While the not-found divider's world x is above zero and the view is not at the end, the
        // collection title shows; for example, at the right end with the locked divider active it
        // switches to to-be-found even if x is still positive.
        if(notFoundContentDivider.position.x > 0 && !atEnd) {
            // Compares before assigning so a scroll event does not set the same ContentId again.
            if (collectionLabel.ContentId != collectionContent) collectionLabel.ContentId = collectionContent;
        } else {
            if (collectionLabel.ContentId != toBeFoundContent) collectionLabel.ContentId = toBeFoundContent;
        }
    }
}
