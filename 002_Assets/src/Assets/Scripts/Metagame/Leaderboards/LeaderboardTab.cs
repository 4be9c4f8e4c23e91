/*
 * Drives one leaderboard tab button. Setup sets and refreshes its localized label and adds the
 * press handler. Select swaps the tab sprite and resizes its rect.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Metagame.Leaderboards
{
    public class LeaderboardTab : DJBehaviour
    {
        [SerializeField]
        Assets.External.Localization.Scripts.Localization.Components.LocalizedTextSetter label;

        [SerializeField]
        Image sprite;

        [SerializeField]
        Sprite selectedSprite;

        [SerializeField]
        Sprite unSelectedSprite;

        [SerializeField]
        Button button;

        [SerializeField]
        Image flag;

        [SerializeField]
        int selectedOffset;

        public void Setup(ContentId id, UnityAction onPress)
        {
            label.ContentId = id;
            label.OnUpdateLocalization();
            button.onClick.AddListener(onPress);
        }

        public void Select(bool selected)
        {
            sprite.sprite = selected ? selectedSprite : unSelectedSprite;
            RectTransform rt = sprite.GetComponent<RectTransform>();
            if (selected)
            {
                rt.anchoredPosition = new Vector2(0, 0);
                rt.sizeDelta = new Vector2(0, 0);
            }
            else
            {
                // With selectedOffset 20, the sprite becomes 20 units shorter and is raised by 10,
                // so with a centered pivot its top edge stays in place. An odd offset loses half a
                // unit to integer division.
                rt.anchoredPosition = new Vector2(0, selectedOffset / 2);
                rt.sizeDelta = new Vector2(0, -selectedOffset);
            }
        }
    }
}
