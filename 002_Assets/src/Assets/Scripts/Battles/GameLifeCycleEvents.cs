/*
 * Relays GameLifeCycle phases to serialized EmptyEvent fields, so match phases can be handled
 * through configured event fields instead of code subscriptions.
 */
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles
{
    public class GameLifeCycleEvents : DJBehaviour
    {
        [SerializeField] private EmptyEvent onMatchSceneLoad;
        [SerializeField] private EmptyEvent onMatchEntranceStart;
        [SerializeField] private EmptyEvent onMatchEntranceEnd;
        [SerializeField] private EmptyEvent onShipsPlaced;
        [SerializeField] private EmptyEvent onMatchStart;
        [SerializeField] private EmptyEvent onMatchEnd;
        [SerializeField] private EmptyEvent onReturnToMeta;
        [SerializeField] private EmptyEvent onAllowPlacingShips;
        [SerializeField] private EmptyEvent onMatchCleanUp;

        protected override void Awake()
        {
            base.Awake();
            // Subscribing is deferred until the GameLifeCycle singleton is available, so this
            // component may wake before it.
            Singletons.Depend<GameLifeCycle>(Setup);
        }
        
        void Setup(GameLifeCycle game)
        {
            game.OnMatchSceneLoad.Event += onMatchSceneLoad.Invoke;
            game.OnMatchEntranceStart.Event += onMatchEntranceStart.Invoke;
            game.OnMatchEntranceEnd.Event += onMatchEntranceEnd.Invoke;
            game.OnShipsPlaced.Event += onShipsPlaced.Invoke;
            game.OnMatchStart.Event += onMatchStart.Invoke;
            // The winning team is dropped because the exposed event takes no argument.
            game.OnMatchEnd.Event += (TeamID t) =>
            {
                onMatchEnd.Invoke();
            }; 
            game.OnReturnToMeta.Event += onReturnToMeta.Invoke;
            game.OnAllowPlacingShips += onAllowPlacingShips.Invoke;
            game.OnMatchCleanUp += onMatchCleanUp.Invoke;
        }
    }
}
