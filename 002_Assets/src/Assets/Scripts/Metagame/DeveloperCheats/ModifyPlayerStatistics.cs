/*
 * Developer control for one player statistic, found by name in the player's statistics through
 * StatGetter with statisticsKey. Changes go through MetagameSystem as a StatisticsChangeAction.
 * The value read back afterwards is broadcast as both int and string, and Start broadcasts the
 * starting value.
 */
using HeliumMetagame;
using HeliumMetagame.Actions.DevActions;
using HeliumMetagame.Util;
using UnityEngine;
using UnityEngine.UI;
using RalneVia;
using Assets.Scripts.Utilities;

using HeliumMetagame.DataModels;

namespace Assets.Scripts.Metagame.DeveloperCheats
{
    public class ModifyPlayerStatistics : DJBehaviour
    {
        [SingletonRef]
        private MetagameSystem meta;

        [SerializeField]
        private string statisticsKey;

        public IntEvent OnValueChange;

        public StringEvent OnValueChangeString;


        public void SetStatistic(int value, bool forceEvent = false)
        {
            // An equal value skips the action; forceEvent still rebroadcasts the current value.
            if (value != GetStatistic().value)
            {
                StatisticsChangeAction actionStatisticsChange = new StatisticsChangeAction(this.statisticsKey, value);
                meta.ExecuteAction(actionStatisticsChange);
                   Debug.Log("Currency changed, new value: " + GetStatistic().value.ToString());
                // The events carry the value read back after the action, not the requested one.
                OnValueChange.Invoke(GetStatistic().value);
                OnValueChangeString.Invoke(GetStatistic().value.ToString());
            }
            else if (forceEvent == true)
            {
                OnValueChange.Invoke(GetStatistic().value);
                OnValueChangeString.Invoke(GetStatistic().value.ToString());
            }

        }


        public void SetStatistics(string value)
        {
            if (int.TryParse(value, out int parsedValue))
            {
                this.SetStatistic(parsedValue);
            }
            else
            {
                // Unparsable text such as abc rebroadcasts the current value, forced because it
                // equals itself.
                this.SetStatistic(this.GetStatistic().value, true);
            }
        }

        public void IncreaseStatistic(int value)
        {
            // 10 plus 5 requests 15; a negative value lowers the statistic. int addition wraps on
            // overflow.
            this.SetStatistic(value + this.GetStatistic().value);
        }

        public DInt GetStatistic()
        {
            // Looked up by name on each call, so every read reflects the latest statistics.
            return StatGetter.GetByName(this.meta.Player.PlayerStatistics, this.statisticsKey).Value;
        }

        private void Start()
        {
            OnValueChange.Invoke(this.GetStatistic().value);
            OnValueChangeString.Invoke(this.GetStatistic().value.ToString());
        }
    }
}
