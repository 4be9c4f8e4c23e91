/*
 * Forwards the root object's BuildTimer events into a TimerUIDisplay. Build start sets the timer's
 * maximum, each update passes the remaining value and speed, and with hideOnBuilt the display
 * deactivates itself once building finishes.
 */
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Display
{
    public class BuildTimerDisplay : UI.Display
    {
        [SerializeField] private bool hideOnBuilt;

        [ComponentRef] private TimerUIDisplay timer;

        protected override void Start()
        {
            base.Start();

            // On a network client, only locally owned entities subscribe, so the timer of any
            // other entity is never driven.
            if (NetworkClient.active && !Root.GetComponent<Teams.Team>().Mine) return;

            var buildTimer = Root.GetComponent<BuildTimer>();
            buildTimer.OnBuildStart += max => timer.SetMax(max);
            buildTimer.OnBuildTimeUpdate += (value, speed) => timer.SetCurrentValue(value, speed);
            if (hideOnBuilt)
            {
                buildTimer.OnBuiltBothOneTime += () => gameObject.SetActive(false);
            }
        }
    }
}
