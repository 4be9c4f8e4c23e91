/*
 * On the server, loads the game data cache's stats into the sibling StatLoader once that cache
 * singleton is available.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles
{
    [StatLoadingTag]
	public class GameStatLoader : DJBehaviour
    {
        [ComponentRef] private StatLoader stats;
	    // Use this for initialization
	    void Start ()
	    {
	        // Clients skip loading entirely, so only the server's StatLoader receives these stats.
	        if (!NetworkServer.active)
	        {
	            return;
	        }
	        Singletons.Depend<GameDataCache>(g =>
	        {
	            stats.Load(g.Stats);
	        });
	    }
	}
}
