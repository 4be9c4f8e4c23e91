/*
 * Keeps numeric stats per player in nested dictionaries and mirrors each value into an on-screen
 * display. Get builds the UI on demand: a new player gets a column instantiated under this object,
 * and a new stat gets a display instantiated under that column, after which the column's children
 * are re-sorted by GameObject name. Increment, Decrement and Set go through Get and then
 * InfoStat.Set, which updates the stored value and its display together, but only while a network
 * server is active. The stats dictionary is created in Awake, so Get must not run before then.
 */
using System.Collections.Generic;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

namespace Assets.Scripts.Developer.Info
{
    public partial class InfoStats : DJBehaviour, RalneVia.SingletonSystem.Singleton
    {
        [SerializeField]
        private InfoStatDisplay displayPrefab;

        [SerializeField]
        private GameObject playerColumnPrefab;

        private Dictionary<string, InfoPlayer> stats;

        #region InfoStat Manipulation

        /// <summary>
        /// A stat seen for the first time starts at 0, so Increment on a new stat yields 1 and also
        /// creates its display.
        /// </summary>
        public void Increment(string player, string stat, float amount = 1.0f)
        {
            if (!NetworkServer.active) { return; }

            InfoStat infoStat = Get(player, stat);
            infoStat.Set(infoStat.Value + amount);
        }

        public void Decrement(string player, string stat, int amount = 1)
        {
            if (!NetworkServer.active) { return; }

            InfoStat infoStat = Get(player, stat);
            infoStat.Set(infoStat.Value - amount);
        }

        public void Set(string player, string stat, float value)
        {
            if (!NetworkServer.active) { return; }

            InfoStat infoStat = Get(player, stat);
            infoStat.Set(value);
        }

        /// <summary>
        /// Has no server check, so a client caller still creates any missing column and display;
        /// repeated calls for the same player and stat return the same InfoStat.
        /// </summary>
        public InfoStat Get(string player, string stat)
        {
            InfoPlayer infoPlayer;
            if (!stats.TryGetValue(player, out infoPlayer))
            {
                var column = Instantiate(playerColumnPrefab).transform;
                column.SetParent(transform, false);

                infoPlayer = new InfoPlayer(column);
                stats[player] = infoPlayer;
            }

            InfoStat infoStat;
            if (!infoPlayer.Stats.TryGetValue(stat, out infoStat))
            {
                var display = Instantiate(displayPrefab);
                display.transform.SetParent(infoPlayer.Column, false);
                display.Name = stat;

                infoStat = new InfoStat(display);
                infoPlayer.Stats[stat] = infoStat;
                
                Sort(infoPlayer.Column);
            }

            return infoStat;
        }

        private void Sort(Transform parent)
        {
            // Children are copied out before any SetSiblingIndex call, because moving a child
            // shifts the indices GetChild reads; assigning indices from 0 upward then reproduces
            // the sorted order.
            var cloneArray = new Transform[parent.childCount];
            for (int i = 0; i < cloneArray.Length; i++)
                cloneArray[i] = parent.GetChild(i);
            cloneArray = cloneArray.OrderBy(c => c.gameObject.name).ToArray();

            for (int i = 0; i < cloneArray.Length; i++)
                cloneArray[i].SetSiblingIndex(i);
        }

        public void OnClear()
        {
        }

        public class InfoStat
        {
            private readonly InfoStatDisplay display;

            public InfoStat(InfoStatDisplay display)
            {
                this.display = display;
            }

            public float Value
            {
                get;
                private set;
            }

            /// <summary>
            /// Value's setter is private, so this is the only path that changes it, and the display
            /// always receives the same number.
            /// </summary>
            public void Set(float newValue)
            {
                Value = newValue;
                display.Value = Value;
            }
        }

        private class InfoPlayer
        {
            public InfoPlayer(Transform column)
            {
                Stats = new Dictionary<string, InfoStat>();
                Column = column;
            }

            public Dictionary<string, InfoStat> Stats
            {
                get;
                private set;
            }

            public Transform Column
            {
                get;
                private set;
            }
        }

        #endregion

        #region Housekeeping

        protected override void Awake()
        {
            base.Awake();

            stats = new Dictionary<string, InfoPlayer>();
            Singletons.Register(this);
        }

        private void OnDestroy()
        {
            Singletons.Remove<InfoStats>();
        }

        #endregion
    }
}
