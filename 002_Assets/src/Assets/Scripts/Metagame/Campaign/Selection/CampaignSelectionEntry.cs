/*
 * List entry for one tutorial. It shows the tutorial's asset name and swaps its background colour
 * to mark selection, starting unselected.
 */
using RalneVia;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Metagame.Campaign.Selection
{
    public class CampaignSelectionEntry : DJBehaviour
    {
        [SerializeField] Color normalColor;
        [SerializeField] Color selectedColor;
        [SerializeField] Image background;
        [SerializeField] Text title;

        private void Start()
        {
            Select(false);
        }

        public void Select(bool selected)
        {
            background.color = selected ? selectedColor : normalColor;
        }

        public void Set(Tutorial.TutorialId campaignTitle)
        {
            // IntroTutorial becomes Intro. Replace is case-sensitive and removes every occurrence.
            this.title.text = campaignTitle.name.Replace("Tutorial", string.Empty);
        }
    }
}
