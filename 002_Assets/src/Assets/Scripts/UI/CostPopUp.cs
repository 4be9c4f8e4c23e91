using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Display the skill cost when the entity's ownership is set to this player.
    /// The cost stat is retrieved through the StatLoader.
    /// The Team component of the Entity will tell the entity's ownership. 
    /// </summary>
    public partial class CostPopUp : DJBehaviour
    {
        private int cost;
        [SerializeField] private Stat costStat;
        [SerializeField] private GameObject costVisual;

        [ComponentRef] private Team team;
        [ComponentRef] private StatLoader statLoader;

        private void Start()
        {
            // A new popup is spawned each time ownership is set to Mine.
            team.OnOwnershipSet.Event += (ownership) =>
            {
                if (ownership == Ownership.Mine)
                    ShowPopup();
            };
        }

        private void ShowPopup()
        {
            // Spawned unparented, at this object's world position.
            GameObject go = Instantiate(costVisual, gameObject.transform.position, Quaternion.identity);
            LocalizedTextSetter textSetter = go.GetComponentInChildren<LocalizedTextSetter>();
            // Blank until the stat loads, so the placeholder shows nothing in the meantime.
            textSetter.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => string.Empty;
            statLoader.Depend(costStat, (s) =>
            {
                // The cast truncates, e.g. 2.7 becomes 2 and shows as "-2".
                cost = (int) s.Value;
                string valueString = "-" + cost;
                textSetter.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => valueString);
            });
        }
    }
}
