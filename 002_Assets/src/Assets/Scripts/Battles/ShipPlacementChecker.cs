/*
 * Counts ship placements on the server and starts the match once the count equals the number of
 * players in the synced game mode. With more than one player, and with neither SkipCountDown
 * called nor the developer option set, it raises ships-placed, shows the placement display's
 * animator on clients for three seconds, and then raises match start. Otherwise both events are
 * raised at once. It registers itself as a singleton from Awake to OnDestroy and takes the
 * placement display whenever that singleton becomes available.
 */
using System.Collections;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Developer;
using Assets.Scripts.UI;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.Networking;
namespace Assets.Scripts.Battles
{
    public class ShipPlacementChecker : DJNetworkBehaviour, Singleton
    {
        public int PlacedCount { get { return placedCount; } }

        private int placedCount;
        private int required;

        private bool doCount = true;

        private GameLifeCycle gameLifeCycle;

        private ShipPlacementDisplay placementDisplay;

        [SerializeField]
        private DeveloperOption skipCountdown;

        private bool wasDisplayingCountdown;

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register(this);

            Singletons.Depend<ShipPlacementDisplay>(d =>
            {
                placementDisplay = d;
            });
        }

        private void Start()
        {
            gameLifeCycle = Singletons.Get<GameLifeCycle>();

            if (NetworkServer.active)
            {
                // Only the server counts placements, so required stays 0 on clients.
                required = Singletons.Get<GameModeSync>().GameMode.Players;
            }
        }

        public void ShipPlaced()
        {
            if (NetworkServer.active)
            {
                placedCount++;

                // The test is for equality, so placements beyond the required count do not start
                // the sequence again.
                if (placedCount == required)
                {
                    // The display is cleared on clients before either path starts the match.
                    RpcClearDisplay();

                    // With one player the countdown is skipped. For example, required 1 gives one
                    // placement and then both events fire at once.
                    if (required > 1 && doCount && !skipCountdown.Value)
                    {
                        StartCoroutine(StartBattleSequence());
                    }
                    else
                    {
                        gameLifeCycle.RaiseOnShipsPlaced();
                        gameLifeCycle.RaiseOnMatchStart();
                    }
                }
            }
        }

        [ClientRpc]
        private void RpcClearDisplay()
        {
            placementDisplay.ClearDisplay();
        }

        private IEnumerator StartBattleSequence()
        {
            gameLifeCycle.RaiseOnShipsPlaced();

            RpcToggleAnimator(true);

            yield return new WaitForSeconds(3);

            gameLifeCycle.RaiseOnMatchStart();

            RpcToggleAnimator(false);
        }

        /// <summary>
        /// Runs on the server and again on each client through RpcSkipCountdown, so every machine
        /// clears the flag and hides the animator.
        /// </summary>
        public void SkipCountDown()
        {
            if (NetworkServer.active)
            {
                RpcSkipCountdown();
                if (wasDisplayingCountdown)
                {
                    gameLifeCycle.RaiseOnMatchStart();
                }
            }
            
            // This only stops a countdown from starting on a later placement. A
            // StartBattleSequence coroutine that is already running still raises match start after
            // its wait.
            doCount = false;
            RpcToggleAnimator(false);
        }

        [ClientRpc]
        private void RpcSkipCountdown()
        {
            SkipCountDown();
        }

        [ClientRpc]
        private void RpcToggleAnimator(bool show)
        {
            placementDisplay.SetAnimator(show);
        }

        private void OnDestroy()
        {
            // Undoes the registration made in Awake.
            Singletons.Remove<ShipPlacementChecker>();
        }
    }
}
