/*
 * Builds one button per tutorial in the collection under parent. Clicking a button unhighlights
 * the previous entry, highlights its own and stores its tutorial in CampaignData, so one entry at
 * most stays highlighted. The entry prefab needs both CampaignSelectionEntry and Button
 * components.
 */
using RalneVia;
using Assets.Scripts.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Metagame.Campaign.Selection
{
    public partial class CampaignSelection : DJBehaviour
    {
        [SerializeField] Transform parent;
        [SerializeField] CampaignData data;
        [SerializeField] GameObject entryPrefab;

        CampaignSelectionEntry selectedEntry;
        [SerializeField] private TutorialCollection tutorialCollection;

        private void Start()
        {
            foreach (var campaign in tutorialCollection.Tutorials)
            {
                var go = Instantiate(entryPrefab, parent, false);
                var entry = go.GetComponent<CampaignSelectionEntry>();
                entry.Set(campaign);
                var button = go.GetComponent<Button>();
                // The closure captures this iteration's entry and campaign, so each button selects
                // its own tutorial.
                button.onClick.AddListener(() =>
                {
                    if (selectedEntry != null)
                    {
                        selectedEntry.Select(false);
                    }

                    entry.Select(true);
                    selectedEntry = entry;
                    data.Set(campaign);
                });
            }
        }
    }
}
