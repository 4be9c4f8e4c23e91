/*
 * Gives an entity its stat values on both server and clients. On the server, Load layers an empty
 * StatCollection over a parent, writes each synchronized stat into syncStatValues by its index in
 * synchronizedStats and sends it by RPC. On clients, RpcChangeStat rebuilds those values as
 * StatValue objects in clientValues. Get answers hard-coded stats first, then client or server
 * values. Depend, MultiDepend and DependDefaulted let callers wait for stats, and AlertStatDepends
 * runs their listeners once and drops them. Server values are resent to players as they spawn or
 * reconnect.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Battles.Stats;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;
using RalneVia;
using System.Linq;

namespace Assets.Scripts.Battles.BattleData
{
    [StatLoadingTag]
    public class StatLoader : DJNetworkBehaviour
    {
        /// <summary>
        /// The index in this array is the byte sent over the network, so server and clients must
        /// share the same order, and the byte loop counters limit it to 255 entries.
        /// </summary>
        [SerializeField]
        [Tooltip("These stats will be synchronized to the client")]
        Stat[] synchronizedStats;

        /// <summary>
        /// Latest value for each synchronized index; it is sized in Awake, so Awake must run before
        /// Load or any RPC.
        /// </summary>
        float[] syncStatValues;
        Dictionary<Stat, StatValue> clientValues = new Dictionary<Stat, StatValue>();
        /// <summary>
        /// Callbacks waiting for a stat to load; AlertStatDepends runs and clears them, so each
        /// runs at most once.
        /// </summary>
        Dictionary<Stat, List<Action<StatValue>>> dependListeners = new Dictionary<Stat, List<Action<StatValue>>>();
        /// <summary>
        /// One StatValue per hard-coded stat, so repeated Get calls return the same object.
        /// </summary>
        Dictionary<HardCodedStat, StatValue> hardCodedStats = new Dictionary<HardCodedStat, StatValue>();
        public OneTimeEvent OnStatsLoaded = new OneTimeEvent();
        StatCollection stats;

        public StatCollection Parent { get; private set; }

        /// <summary>
        /// Loads all the stats from the given parent collection.
        /// </summary>
        /// <param name="baseCollection"></param>
        public virtual void Load(StatCollection baseCollection)
        {
            Parent = baseCollection;
            // The new collection starts with no values of its own, over baseCollection.
            stats = new StatCollection(new Dictionary<string, float>(), baseCollection);

            for (byte i = 0; i < synchronizedStats.Length; i++)
            {
                var stat = synchronizedStats[i];
                var statValue = Get(stat);
                // A synchronized stat with no value is logged and skipped, and its slot keeps 0.
                if (statValue == null) {
                    LogError(gameObject.name + " doesn't have a stat defined for '" + stat.name + "' but we are trying to sync it. Either add a value for it in EntityStats.csv or remove it from the synchronized stats list on the prefab. Also ensure you have LocalPlayFabData enabled if you are testing new stats.");
                    continue;
                }
                this.ChangeStat(i, statValue.Value);
                AlertStatDepends(stat, statValue);

                // A for loop shares one variable across all iterations, so without this copy every
                // handler would send index synchronizedStats.Length.
                var idx = i;
                statValue.OnChange += (value) => this.ChangeStat(idx, statValue.Value);
            }

            // Clients hear of the load by RPC, and server listeners through the local Fire.
            this.RpcOnStatsLoaded();
            OnStatsLoaded.Fire();
        }

        /// <summary>
        /// This copies the loader and puts the dependencies in this loader.
        /// 
        /// This is for metagame, when we have the player data already as
        /// a stat loader, but we don't have the collection created.
        /// </summary>
        /// <param name="loader"></param>
        public void Copy(StatLoader loader)
        {
            Assert(loader != null);

            // Arrays and dictionaries are shared by reference with loader, so ChangeStat here
            // writes into the same syncStatValues.
            Parent = loader.Parent;
            this.synchronizedStats = loader.synchronizedStats;
            this.hardCodedStats = loader.hardCodedStats;
            this.syncStatValues = loader.syncStatValues;
            if (NetworkClient.active)
            {
                this.clientValues = loader.clientValues;
            }
            else if (NetworkServer.active)
            {
                // On the server, loader must already have been loaded, or loader.stats is null
                // here.
                stats = new StatCollection(loader.stats.Stats, loader.stats);
            }

            for (byte i = 0; i < synchronizedStats.Length; i++)
            {
                var stat = synchronizedStats[i];
                var statValue = Get(stat);
                if (statValue == null) continue;
                AlertStatDepends(stat, statValue);

                if (NetworkServer.active)
                {
                    var idx = i;
                    // Server only: later changes of the shared StatValue also reach clients
                    // through this loader.
                    statValue.OnChange += newValue => this.ChangeStat(idx, newValue);
                }
            }
        }

        /// <summary>
        /// Resends every slot, including 0 for stats Load skipped, then the loaded signal, so
        /// players who spawn or reconnect late catch up.
        /// </summary>
        void SyncAllStats()
        {
            Assert(NetworkServer.active);
            for (byte i = 0; i < synchronizedStats.Length; i++)
            {
                RpcChangeStat(i, syncStatValues[i]);
            }
            this.RpcOnStatsLoaded();
        }

        void ChangeStat(byte index, float value)
        {
            // Only a spawned server object sends the RPC; on clients, RpcChangeStat calls this
            // just to store the value.
            if (NetworkServer.active && Spawned)
                this.RpcChangeStat(index, value);

            // index is a byte, so only the upper bound can fail.
            if (index < 0 || index >= syncStatValues.Length) {
                LogError("Entity % received a ChangeStat() call with an out of bounds index. syncStatValues.Length = %, index = %, value = %.", gameObject.name, syncStatValues.Length, index, value);
                return;
            }
            syncStatValues[index] = value;
        }

        [ClientRpc]
        void RpcOnStatsLoaded()
        {
            OnStatsLoaded.Fire();
        }

        [ClientRpc]
        void RpcChangeStat(byte index, float value)
        {
            ChangeStat(index, value);

            Assert(index >= 0 && index < synchronizedStats.Length, "Unable to find stat with index % on object %. Our max length is %", index, gameObject.name, synchronizedStats.Length);
            var stat = synchronizedStats[index];
            StatValue statValue;
            // The first value for a stat creates its client StatValue, and later ones update that
            // same object, which also updates values that DependDefaulted handed out.
            if (!clientValues.TryGetValue(stat, out statValue))
            {
                statValue = new StatValue(stat);
                clientValues[stat] = statValue;
            }
            statValue.SetClientValue(value);

            AlertStatDepends(stat, statValue);
        }

        /// <summary>
        /// Gets stats from the stat loader.
        /// </summary>
        /// 
        /// <param name="stat"></param>
        /// <param name="silenceErrors">This indicates that this is
        /// optional and shouldn't log errors if we don't have the
        /// stat.</param>
        public virtual StatValue Get(Stat stat, bool silenceErrors = false)
        {
            Assert(stat != null, "Null stat passed to Get() on '%'. You probably forgot to set it in the Inspector.", gameObject.GetHierarchyPath());
            // Hard-coded stats carry their own value, so they resolve the same way on server and
            // clients.
            var hardCoded = CheckHardCoded(stat);
            if (hardCoded != null)
            {
                return hardCoded;
            }


            if (NetworkClient.active)
            {
                Assert(synchronizedStats.Contains(stat), "Client tried to get a stat that isn't synchronized. '%' on '%'.", stat.name, gameObject.GetHierarchyPath());

                StatValue statValue;
                // A StatValue with Defaulted set counts as missing, so Depend and MultiDepend keep
                // waiting instead of taking it.
                if (clientValues.TryGetValue(stat, out statValue) && !statValue.Defaulted)
                    return statValue;

                if (!silenceErrors) LogError("Unable to find stat '%' on '%'.", stat.name, gameObject.GetHierarchyPath());
                return null;
            }

            // On the server, nothing is found until Load or Copy has created stats.
            if (stats == null)
            {
                return null;
            }
            return stats.Get(stat);
        }

        public virtual float GetValue(Stat stat)
        {
            var statValue = Get(stat);
            // Unlike Get, a missing stat throws StatNotFoundException instead of returning null.
            if (statValue == null) throw new StatNotFoundException(stat, this);
            return statValue.Value;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            try
            {
                // Exceptions from the base deserializer are logged, not rethrown.
                base.OnDeserialize(reader, initialState);
            }
            catch (Exception ex)
            {
                LogError("Noisy unity bug exception: %", ex.ToString());
            }
        }

        /// <summary>
        /// Call this to register a callback for stat value changes. Once the
        /// stat gets loaded, the onLoad action is no longer called.
        /// </summary>
        /// <param name="stat"></param>
        /// <param name="onLoad"></param>
        public virtual void Depend(Stat stat, Action<StatValue> onLoad)
        {
            // If the stat is already available, onLoad runs at once and is not stored; otherwise
            // it waits for AlertStatDepends.
            var currentValue = Get(stat, silenceErrors: true);
            if (currentValue != null)
            {
                onLoad(currentValue);
                return;
            }

            if (NetworkClient.active) Assert(synchronizedStats.Contains(stat), "Client tried to depend on a stat that isn't synchronized. '%' on '%'.", stat.name, gameObject.GetHierarchyPath());

            List<Action<StatValue>> list;
            if (!dependListeners.TryGetValue(stat, out list))
            {
                list = new List<Action<StatValue>>();
                dependListeners[stat] = list;
            }

            list.Add(onLoad);
        }

        /// <summary>
        /// Allows listening to multiple different stats at once, invoking one call when
        /// they all have loaded in. This can be useful if you require multiple pieces of
        /// stat data in order to proceed, but they come from different components and
        /// you don't want to try and coordinate that.
        /// Includes an early out if they're all already loaded.
        /// </summary>
        public virtual void MultiDepend(Action onLoad, params Stat[] dependencies)
        {
            // Early out check
            var allStatsFound = true;
            foreach (Stat statDependency in dependencies)
            {
                var currentValue = Get(statDependency, true);
                if (currentValue == null) allStatsFound = false;
            }

            if (allStatsFound)
            {
                onLoad();
                return;
            }

            // Set up the actual callback
            var remaining = dependencies.Length;
            // remaining counts only stats still missing: with three dependencies of which one is
            // loaded it ends at 2, and onLoad runs when the last missing stat's listener brings it
            // to 0. An empty list runs onLoad at once through the early out.
            foreach (Stat statDependency in dependencies)
            {
                if (Get(statDependency, true) != null)
                {
                    remaining--;
                    continue;
                }

                List<Action<StatValue>> listeners;
                if (!dependListeners.TryGetValue(statDependency, out listeners))
                {
                    listeners = new List<Action<StatValue>>();
                    dependListeners[statDependency] = listeners;
                }

                listeners.Add(value =>
                {
                    remaining--;
                    if (remaining == 0) onLoad();
                });
            }
        }

        /// <summary>
        /// Gets a stat, but with a default value. Useful for when older data might be
        /// missing a stat entirely, and you have a valid default value that would never
        /// need to be stored.
        /// Should only really be used with optional stats. But isn't limited to those.
        /// </summary>
        public virtual StatValue DependDefaulted(Stat stat, float defaultValue = 0)
        {
            var value = Get(stat, silenceErrors: true);
            // On the server no default is applied, so a missing stat still returns null.
            if (NetworkServer.active) return value;

            Assert(synchronizedStats.Contains(stat), "Client tried to depend on a stat that isn't synchronized. '%' on '%'.", stat.name, gameObject.GetHierarchyPath());

            if (value != null) return value;

            // The default replaces any Defaulted entry in clientValues; a later RpcChangeStat
            // finds this object and sets the real value on it, so callers keep one reference.
            value = new StatValue(stat);
            value.SetClientValue(defaultValue, true);
            clientValues[stat] = value;
            return value;
        }

        StatValue CheckHardCoded(Stat stat)
        {

            // Only HardCodedStat instances resolve here; others return null and fall through to
            // the normal lookup.
            var hardCoded = stat as HardCodedStat;
            if (hardCoded != null)
            {
                StatValue value;
                if (!hardCodedStats.TryGetValue(hardCoded, out value))
                {
                    value = new StatValue(hardCoded);
                    value.SetClientValue(hardCoded.Value);
                    hardCodedStats[hardCoded] = value;
                }
                return value;
            }

            return null;
        }

        void AlertStatDepends(Stat stat, StatValue value)
        {
            List<Action<StatValue>> listeners;
            if (dependListeners.TryGetValue(stat, out listeners))
            {
                foreach (var action in listeners)
                {
                    action(value);
                }
            }

            // Listeners are removed after the calls, so each runs once; later changes must be
            // followed through StatValue.OnChange.
            dependListeners.Remove(stat);
        }


        protected override void Awake()
        {
            base.Awake();

            syncStatValues = new float[synchronizedStats.Length];
        }

        private void OnSpawnOrReconnect(GameObject player)
        {
            SyncAllStats();
        }

        void OnEnable()
        {
            // Only the server resends stats on player spawn or reconnect.
            if (NetworkServer.active)
                Singletons.Depend<PlayerSpawner>(p =>
                {
                    p.OnPlayerSpawned += OnSpawnOrReconnect;
                    p.OnPlayerReconnected += OnSpawnOrReconnect;
                });
        }

        void OnDisable()
        {
            // Unsubscribing runs on clients too, and removing a handler that was never added does
            // nothing.
            Singletons.Depend<PlayerSpawner>(p =>
            {
                p.OnPlayerSpawned -= OnSpawnOrReconnect;
                p.OnPlayerReconnected -= OnSpawnOrReconnect;
            });
        }

        void OnDestroy()
        {
            // stats is null until Load or Copy has run, so this is skipped before then.
            if (stats != null)
                stats.Destroy();
        }
    }
}
