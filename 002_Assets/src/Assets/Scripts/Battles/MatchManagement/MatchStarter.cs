/*
 * Spawns each prefab entry of the current game mode at Start; GameModeSync must have a mode set by
 * then.
 */
using Assets.Scripts.Battles.MatchManagement.GameModes;
using RalneVia;

namespace Assets.Scripts.Battles.MatchManagement
{
    public class MatchStarter : DJBehaviour
    {
        private void Start()
        {
            var gameMode = Singletons.Get<GameModeSync>().GameMode;
            foreach (var p in gameMode.Prefabs)
            {
                p.Spawn();
            }
        }
    }
}
