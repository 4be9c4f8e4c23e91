/*
 * Feeds the root entity's ability cooldown into a timer display: a cooldown start sets the timer's
 * maximum, and each update sets its current value.
 */
using RalneVia;

namespace Assets.Scripts.Battles.Towers.Display
{
    using Assets.Scripts.UI;
    using global::Assets.Scripts.Battles.Teams;

    public class AbilityCooldownDisplay : Display
    {
        [ComponentRef]
        TimerUIDisplay timer = null;
        private AbilityManager manager;

        protected override void Start()
        {
            base.Start();
            // On a client, displays for other teams' entities are never hooked, so their timers
            // never move.
            if(UnityEngine.Networking.NetworkClient.active && !this.Root.GetComponent<Team>().Mine)
            {
                return;
            }

            if(Root.GetComponent<AbilityManager>() != null)
            {
                this.manager = Root.GetComponent<AbilityManager>();
                manager.OnCooldownStart += timer.SetMax;
                manager.OnCooldownUpdate += timer.SetCurrentValue;
            }
        }

        private void OnDestroy()
        {
            // manager is set only when hooking happens, so this removes exactly the handlers that
            // Start added.
            if(this.manager != null)
            {
                manager.OnCooldownStart -= timer.SetMax;
                manager.OnCooldownUpdate -= timer.SetCurrentValue;
            }
        }
    }
}
