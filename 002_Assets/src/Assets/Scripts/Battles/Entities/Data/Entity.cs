/*
 * Holds one entity type's data for battles: its IDs, global definition, global stats and the
 * player's item for it. Once loaded, it also holds its prefab and level-scaled battle stats. The
 * player item can arrive later through the client inventory, which fires OnPlayerDataSet. The
 * prefab is fetched asynchronously from the AssetManager and cached until ClearPrefab.
 * LoadBattleStats needs the player item to be present.
 */
using System;
using System.Text;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Metagame;
using RalneVia.DJLogging;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using HeliumMetagame.DataModels;
using HeliumMetagame.DataModels.Entities;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities.Data
{
	public class Entity
	{
		public string ID { get; private set; }
		public EntityId UnityID { get; private set; }
		public GameObject Prefab { get; private set; }

		public EntityDefinition Definition { get; private set; }
		public EntityItem PlayerData { get; private set; }
		public readonly OneTimeEvent<EntityItem> OnPlayerDataSet;
		public EntityStats GlobalStats { get; private set; }
		public StatCollection BattleStats { get; private set; }

		public EntityLocalization Localization { get; private set; }

		public Entity(
			string id, 
			EntityId idAsset, 
			EntityDefinition globalDefinition, 
			EntityItem playerDefinition, 
			EntityStats globalStats)
		{
			this.OnPlayerDataSet = new OneTimeEvent<EntityItem>();

			this.ID 				= id;
			this.UnityID			= idAsset;
			
			this.Definition 		= globalDefinition;
			this.PlayerData			= playerDefinition;
			
			this.GlobalStats		= globalStats;

			// Localization is built only for enabled entities and only when not running as a
			// server.
			if (globalDefinition.Enabled && !NetworkServer.active)
			{
				this.Localization = new EntityLocalization(id);
			}

			var player = ClientPlayerLoader.Player;
			// Without a loaded client player no inventory updates arrive, so PlayerData stays as
			// passed in.
			if(player != null)
				player.UserInventory.OnChangedValue.UnityEvt += this.HandlePlayerInventoryChanged;
		}

		private void HandlePlayerInventoryChanged(ArrayEvent<EntityItem> evt)
		{
			if (evt.Type == CollectionEvent.Add)
			{
				// Only additions whose item ID matches this entity replace PlayerData; other
				// events are ignored.
				if (evt.Value.ItemId == ID)
				{
					PlayerData = evt.Value;
					this.OnPlayerDataSet.Fire(this.PlayerData);
				}
			}
		}

		public void ClearPrefab()
		{
			this.Prefab = null;
		}

		public void LoadPrefabIntoMemory(Action<GameObject> callback = null)
		{
			if (this.Prefab != null)
			{
				// A cached prefab is handed back synchronously, inside this call.
				callback?.Invoke(this.Prefab);
				return;
			}

			var assetManager = Singletons.ExternalMainInstance.Get<AssetManager>();
			
			// Calls made before the first load completes each issue their own request.
			assetManager.GetEntityPrefab(this.UnityID, entityPrefab =>
			{
				this.Prefab = entityPrefab;
				DJLog.Assert(this.Prefab != null, "Couldn't find asset for '%' at '%'.", Definition, Definition.Asset.Link);
				
				callback?.Invoke(entityPrefab);
			});
		}

		public void LoadBattleStats(StatCollection parent)
		{
			if (this.PlayerData == null)
			{
				DJLog.LogError("% doesnt have its player data loaded yet!", this.ID);
				return;
			}
			
			var calculatedStats = new System.Collections.Generic.Dictionary<Stat, float>();
			// The player's current level drives the scaling of every global stat.
			var currentLevel = this.PlayerData.CustomData.Level.Value;
			
			foreach (var keyValuePair in this.GlobalStats)
			{
				try 
				{ 
					calculatedStats[keyValuePair.Key] = ScalingStatFactory.GetScaledValue(keyValuePair.Value, currentLevel);
				}
				catch (Exception e)
				{
					// A stat that fails to scale is logged and left out, so the collection lacks
					// that stat instead of the whole load aborting.
					Debug.LogError($"Error calculating level for {ID}.{keyValuePair.Key} at {currentLevel}: {e}");
				}
				
			}

			this.BattleStats = new StatCollection(calculatedStats, parent);
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			// Before anything is loaded this produces a string such as [X, NoPrefabLoaded,
			// NoPlayerData].
			builder.Append("[");
			builder.Append(this.ID);
			builder.Append(", ");

			if (this.Prefab == null)
			{
				builder.Append("NoPrefabLoaded, ");
			}
			else
			{
				builder.Append("Prefab:");
				builder.Append(this.Prefab.name);
				builder.Append(", ");
			}

			if (this.PlayerData == null)
			{
				builder.Append("NoPlayerData");
			}
			else
			{
				builder.Append("PlayerInstance:");
				builder.Append(this.PlayerData.ItemInstanceId);
			}

			builder.Append("]");
			return builder.ToString();
		}
	}
}
