/*
 * Builds the table of playable entities for a player and loads the prefabs that a battle will use.
 * A player is turned into entities by pairing each enabled title-data definition with its EntityId
 * asset, the player's inventory item and global stats; the results replace All and are stored per
 * player in PlayerEntities. The server fills its list of used entities from a player's deck, and
 * clients receive that list as a ';'-joined string and load each prefab, registering it for
 * network spawning. LoadEntityIds must run before any player is turned into entities, which Awake
 * ensures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.AI;
using Assets.Scripts.Battles.AI.Turrets;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Metagame;
using static Assets.Scripts.PlayFab.PlayFabPlayers;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame.DataModels;
using HeliumMetagame.DataModels.Entities;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;


namespace Assets.Scripts.Battles.Entities.Data
{
public class EntityDB : DJBehaviour, RalneVia.SingletonSystem.Singleton
{
  public Dictionary<string, Entity> All { get; private set; }
  public Dictionary<string, Dictionary<string, Entity>> PlayerEntities { get; private set; }
  /// <summary>
  /// Static, so it is shared by every instance and filled only once by LoadEntityIds.
  /// </summary>
  public static Dictionary<string, EntityId> IDs { get; private set; }
  
  private HashSet<string> entitiesInUse = new HashSet<string>();
  public HashSet<string> EntitiesInUse
  {
    get { return entitiesInUse; }
  }
  public string EntitiesInUseString
  {
    // Joins the used names with ';', the separator StartLoadUsedEntities splits on. Aggregate
    // without a seed needs at least one entry, so the set must not be empty.
    get { return entitiesInUse.Aggregate((a, b) => a + ";" + b); }
  }


  public List<Entity> EntitiesByRarity(EntityRarityDefinition rarity)
  {
    return All
        .WhereDict(entity => entity.Definition.Rarity == rarity)
        .Values
        .ToList();
  }

  /// <summary>
  /// Picks a count from UnityEngine.Random.Range(min, max), where max is exclusive for ints, then
  /// draws that many entries from All. Each draw is independent, so the same entity can appear more
  /// than once.
  /// </summary>
  public List<Entity> RandomEntities(int min, int max)
  {
    System.Random rnd = new System.Random();
    int israndom = UnityEngine.Random.Range(min, max);
    List<Entity> entities = All.Values.ToList();
    List<Entity> rententities = new List<Entity>();
    for (int i = 0; i < israndom; i++)
    {
      rententities.Add(entities[rnd.Next(entities.Count)]);
    }
    return rententities;
  }

  /// <summary>
  /// Loads all the EntityIds so we can use them later
  /// </summary>
  public static void LoadEntityIds()
  {
    if(IDs == null)
    {
      // ToDictionary keys each asset by its Id and throws if two assets share one.
      IDs = Resources.LoadAll<EntityId>("Data/Towers").ToDictionary(e => e.Id);
    }
  }

  protected override void Awake()
	{
    base.Awake();
    
    LoadEntityIds();
    
    // Each loaded player rebuilds the tables and then raises OnLoadedEntities.
    ClientPlayerLoader.OnPlayerLoaded += OnPlayerLoaded;

    PlayerEntities = new Dictionary<string, Dictionary<string, Entity>>();
    
    Singletons.Register(this);
    // The database outlives scene changes, so entities loaded in one scene stay available in the
    // next.
    DontDestroyOnLoad(gameObject);
	}

  void OnPlayerLoaded(Player player)
  {
    LoadPlayer(player);
    OnLoadedEntities(player);
  }

  void OnDestroy()
  {
    if(!App.Closing)
    {
      ClientPlayerLoader.OnPlayerLoaded -= OnPlayerLoaded;
    }
  }

  public event Action<Player> OnLoadedEntities;

  IEnumerator StartLoadUsedEntity(string entityName)
  {
    AddUsedEntity(entityName);
    Entity entity = All.VGet(entityName);
    // The callback registers the prefab, plus any objects listed in its NestedNetworkObjects, so
    // the client can spawn those objects when the server sends them.
    entity.LoadPrefabIntoMemory(prefab =>
    {
      ClientScene.RegisterPrefab(prefab);

      NestedNetworkObjects nested = prefab.GetComponent<NestedNetworkObjects>();
      if(nested && !nested.Objects.IsNullOrEmpty())
      {
        foreach (GameObject nestedChild in nested.Objects)
        {
          ClientScene.RegisterPrefab(nestedChild);
        }
      }
      
    });

    float t = 0;
    // Polls each frame until the prefab is set. t collects frame time and is reset after passing
    // 5, so a stalled load logs about every five seconds and never times out.
    while(entity.Prefab == null)
    {
      t += Time.deltaTime;
      if(t > 5)
      {
        t = 0;
        LogInfo("waiting for entity load %", entityName);
      }
      yield return null;
    }
  }

  void AddUsedEntity(string entity)
  {
    if (!entitiesInUse.Contains(entity))
    {
      entitiesInUse.Add(entity);
    }
  }

  public void LoadUsedEntities(string entitiesStr, Action callback)
  {
    StartCoroutine(StartLoadUsedEntities(entitiesStr, callback));
  }
  IEnumerator StartLoadUsedEntities(string entitiesStr, Action callback)
  {
    
    // Empty pieces, such as those from a trailing ';', are skipped below.
    string[] entities = entitiesStr.Split(';');
    List<Coroutine> coroutines = new List<Coroutine>(entities.Length);
    foreach (string entityName in entities)
    {
      if(entityName.IsNullOrEmpty())
        continue;

      // Every load starts at once; the second loop only waits for each one in turn, so the
      // callback runs after the slowest finishes.
      Coroutine coroutine = StartCoroutine(StartLoadUsedEntity(entityName));
      coroutines.Add(coroutine);
    }

    foreach (Coroutine coroutine in coroutines)
    {
      yield return coroutine;
    }
    
    callback?.Invoke();
    
    LogInfo("done all coroutines for loading '%'", entitiesStr);
  }

  public void ClearAllEntityPrefabs()
  {
    foreach(var pair in All)
    {
      pair.Value.ClearPrefab();
    }
  }



  public void LoadPlayerBattleDeck(PlayerEntry entry, StatCollection parentStats)
  {
    Assert(NetworkServer.active, "This should only be called on servers!");
    Dictionary<string, Entity> playerEntities = LoadPlayer(entry.Player);
    
    int selectedDeckInt = entry.Player.UserReadOnlyData.SelectedDeck.Value.value;
    // Takes the deck at the index stored in SelectedDeck and turns its entries into entity name
    // strings.
    List<string> deck = entry.Player.UserReadOnlyData.Decks.Value.list[selectedDeckInt].All.Select(s => s.value).ToList();
    
    //We need to make sure all the entities that are set to IncludedAutomatically are added to the list
    //They might already be in there, so we can just duplicate for safety
    foreach (var entityPair in playerEntities)
    {
      if(entityPair.Value.Definition.IncludedAutomatically)
      {
        // A name already in the deck is added again; the repeat only reloads the same entity, and
        // AddUsedEntity ignores duplicates.
        deck.Add(entityPair.Key);
      }
    }

    foreach (string entityName in deck)
    {
      string entityID = entityName;
      if(entityID.IsNullOrEmpty())
      {
        LogInfo("Player '%' had a null thing in their deck. Jamming in a basic turret.", entry.PlayFabId);
        // An empty deck slot falls back to this turret, so the deck still resolves to a loadable
        // entity.
        entityID = "basic-turret-building";
      }
      Entity entity = playerEntities.VGet(entityID);

      entity.LoadPrefabIntoMemory();
      entity.LoadBattleStats(parentStats);

      AddUsedEntity(entityID);
    }

    OnLoadedEntities.Fire(entry.Player);
  }

  /// <summary>
  ///   <para>Call 'LoadAllTitleData' before calling this</para>
  /// </summary>
  public Dictionary<string, Entity> LoadPlayer(Player player)
  {
    // All is replaced by this player's table each time, so it reflects the most recently loaded
    // player.
    All = CreateTuples(player);
    // Only entities whose PlayerData is set are kept as this player's own entities.
    Dictionary<string, Entity> playerEntities = All.WhereDict(e => e.PlayerData != null);
    PlayerEntities[player.AccountInfo.PlayFabId] = playerEntities;

    return playerEntities;
  }
  
  /// <summary>
  ///   <para>Call either 'LoadPlayerInventory' or 'LoadAllTitleData' before calling this</para>
  /// </summary>
  Dictionary<string, Entity> CreateTuples(Player player)
  {
    Dictionary<string, Entity> entities = new Dictionary<string, Entity>();

    //populate entities from title data
    foreach (var pair in player.TitleData.Entities)
    {
      Entity entity = CreateTuple(player, pair.Key);
      if (entity != null)
      {
        entities[pair.Key] = entity;
      }
    }
    
    return entities;
  }

  Entity CreateTuple(Player player, string id)
  {
    // Returns null, which CreateTuples skips, when the id is missing from title data, the
    // definition is disabled or no EntityId asset matches.
    if (!player.TitleData.Entities.TryGetValue(id, out EntityDefinition def))
    {
      LogError("Player '%' had an entity in their deck that isn't in TitleData: '%'",
          player.AccountInfo.PlayFabId, id);
      return null;
    }

    if (!def.Enabled)
      return null;

    if (!IDs.TryGetValue(id, out EntityId unity))
    {
      LogError("Couldn't find EntityId scriptable object for '%'", id);
      return null;
    }

    EntityItem item = player.UserInventory.list.DJFirst(i => i.ItemId, id);

    EntityStats stats = GetGlobalEntityStats(player, id);

    return new Entity(id, unity, def, item, stats);
  }

  EntityStats GetGlobalEntityStats(Player player, string id)
  {
    StatRegistry registry = RalneVia.SingletonSystem.Singletons.ExternalMainInstance.Get<StatRegistry>();

    EntityStats stats = new EntityStats();
    StringEntityStats strStats = player.TitleData.EntityStats.VGet(id);
    // Stat names in title data are turned into Stat keys through the StatRegistry; each keeps its
    // array of values.
    foreach (var pair in strStats)
    {
      Stat stat = registry.GetStat(pair.Key);
      stats[stat] = pair.Value;
    }

    return stats;
  }
}
}
