/*
 * Opens crates on the client: it registers itself as a singleton and, on Awake, opens one crate
 * still present in the local inventory. OpenCrates can show the reveal screen, then queues
 * OpenCratesNow on MetagameSystem. That call runs the "openCrates" cloud script, applies the
 * returned grants, passes the loot to the revealer, records it, and removes crate items from the
 * local inventory. On error it hides the screen.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.CrateReveal;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using PlayFab;
using PlayFab.ClientModels;
using System.Linq;
using UnityEngine;
using JSON = UnityEngine.JsonUtility;

namespace Assets.Scripts.Metagame.Crates
{
  public class CrateOpener : DJBehaviour, Singleton
  {
    [SerializeField] bool debug;
    [SerializeField] bool verbose;

    [ComponentRef]
    private CrateRevealer revealer;
    [SingletonRef]
    private VersionedCloudScript versionedCloudScript;

    protected override void Awake()
    {
      base.Awake();
      Singletons.Register<CrateOpener>(this);

      // Do crate work!
      var player = ClientPlayerLoader.Player;
      if (player.UserInventory.list.Any(IsCrate))
      {
        LogWarning("Opening crate because we forgot something: " + player.UserInventory.list.FirstOrDefault(IsCrate).ItemInstanceId);
        // Only the first crate's ItemId is passed, and that id is used only by the reveal screen.
        OpenCrates(player.UserInventory.list.FirstOrDefault(IsCrate).ItemId);
      }
    }

    public void HideCrateScreen()
    {
      revealer.HideScreen();
    }

    public void ShowCrateScreen(string crateId)
    {
      revealer.ShowScreen(crateId);
    }

    public void OpenCrates(string crateId, bool show = true)
    {
      if (show) ShowCrateScreen(crateId);
      Singletons.Get<MetagameSystem>().SendQueueASAP(OpenCratesNow);
    }

    private void OpenCratesNow()
    {
      // The cloud script receives only these two flags; no crate id is sent.
      var args = new
      {
          debug = debug,
          verbose = verbose
      };
      versionedCloudScript.ExecuteCloudScript<LootGrants>(
        new ExecuteCloudScriptRequest
        {
            FunctionName = "openCrates",
            FunctionParameter = args,
            GeneratePlayStreamEvent = true,
        },
        result =>
        {
          var lootGrants = (LootGrants) result.FunctionResult;

          LogInfo(lootGrants.CurrencyGrants);

          var action = new GrantRewardsAction(lootGrants.ItemGrants, lootGrants.CurrencyGrants);
          Singletons.Get<MetagameSystem>().ExecuteClientAction(action);

          revealer.SetLootData(lootGrants);
          Singletons.Get<BIManager>().RecordCratesOpened(lootGrants.OpenedCrates, lootGrants);

          DirtyArray<EntityItem> invs = ClientPlayerLoader.Player.UserInventory;
          // Removes every crate item from the local inventory so that the Awake check no longer
          // finds them.
          invs.list = invs.list.Where(i => !IsCrate(i)).ToArray();
        },
        error =>
        {
          revealer.HideScreen();
          LogError("Error : " + JSON.ToJson(error));
        });
    }

    #region Helpers
    private bool IsCrate(EntityItem instance)
    {
      // An item counts as a crate when the key built from its ItemId and Variant exists in the
      // title data's crate table.
      var key = CrateDefinition.CreateKey(instance.ItemId, instance.CustomData.Variant.value);
      return ClientPlayerLoader.Player.TitleData.Crates.ContainsKey(key);
    }

    private void OnDestroy()
    {
      // Unregisters itself unless the app is closing.
      if (!App.Closing) Singletons.Remove<CrateOpener>();
    }
    #endregion
  }
}
