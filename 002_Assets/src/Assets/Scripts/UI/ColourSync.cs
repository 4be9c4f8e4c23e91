/*
 * On a client, passes the team set for this object to the UI colour coordinator. When no client is
 * active, nothing subscribes.
 */
using UnityEngine;
using Assets.Scripts.Battles.Teams;
using UnityEngine.Networking;
using RalneVia;

namespace Assets.Scripts.UI
{
    public class ColourSync : DJNetworkBehaviour
    {
        private UIColourCoordinator colourCoordinator;

        [ComponentRef]
        private Team team;

        private void Start()
        {
            if (NetworkClient.active)
            {
                colourCoordinator = Singletons.Get<UIColourCoordinator>();
                team.OnTeamSet += OnTeamSet;
            }
        }

        private void OnTeamSet(TeamID teamIdentifier)
        {
            colourCoordinator.ColorTeam(teamIdentifier);
        }
    }
}
