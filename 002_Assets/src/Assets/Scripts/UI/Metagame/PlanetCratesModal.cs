/*
 * Fills a planet detail modal: it sets the number and name text, rebuilds one crate display for
 * each crate entry of the planet, and binds the victory gold range into the coin text.
 */
using HeliumMetagame.DataModels;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Popup;
using RalneVia;
using UnityEngine;

public class PlanetCratesModal : DJBehaviour
{
    [SerializeField] private LocalizedTextSetter planetNumber;
    [SerializeField] private LocalizedTextSetter planetName;
    [SerializeField] private LocalizedTextSetter coinAmount;

    [SerializeField] private PrefabInstantiator crateInstantiator;

    [SerializeField] private PlaceholderId minGoldValueId;
    [SerializeField] private PlaceholderId maxGoldValueId;

    [SerializeField] private PlayfabItemList playfabItems;
    
    [SingletonRef] private PlayerPlanet playerPlanet;
    
    public void Initialize(Planet planet)
    {
        planetNumber.ContentId = planet.IndexLabel;
        planetName.ContentId = planet.Name;

        // Old displays are removed first so that repeated calls for different planets do not stack
        // crates.
        crateInstantiator.DestroyInstances();
        var crateDisplays = crateInstantiator.Instantiate<CrateDisplay>(planet.CrateMetas.Count);
        var i = 0;
        foreach (var crateMeta in planet.CrateMetas)
        {
            var crateDef = crateMeta.Value.Crate;
            
            var crateItem = playfabItems.FindByName(crateDef.Type);
            // Displays and crate entries are paired by enumeration order, so the number of
            // displays created above must match CrateMetas.Count.
            crateDisplays[i++].SetCrateData(crateItem, crateMeta.Value);
        }

        // The placeholders read the planet's values through lambdas each time the text refreshes,
        // so the explicit refresh below is needed to show them now.
        coinAmount.LocalPlaceholderMap[minGoldValueId] = () => planet.MinVictoryGold;
        coinAmount.LocalPlaceholderMap[maxGoldValueId] = () => planet.MaxVictoryGold;
        coinAmount.OnUpdateLocalization();
    }
}
