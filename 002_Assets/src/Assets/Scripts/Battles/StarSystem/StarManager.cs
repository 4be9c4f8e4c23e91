/*
 * Networked singleton that holds each team's star count. On the server, UpdateStarCount stores a
 * team's count unless the match end has already fired. It then tells clients to spawn an animated
 * star and raises OnUpdateStarCount. On clients, the SyncVar hooks store each new value and, after
 * a 2-second real-time delay, raise OnDelayStarUpdate with it. SyncStars pushes both counts to
 * clients at once by RPC.
 */
using System.Collections;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using Assets.Scripts.Battles.Teams;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.SceneElements;

namespace Assets.Scripts.Battles.StarSystem
{
    public partial class StarManager : DJNetworkBehaviour, Singleton
    {
        //Variables
        public const int MAX_STARS = 3;

        /// <summary>
        /// In UNET a hook replaces the client's own assignment, which is why each hook writes the
        /// field itself.
        /// </summary>
        [SyncVar(hook = "TeamOneCountChange")] private int teamOneCount;
        [SyncVar(hook = "TeamTwoCountChange")] private int teamTwoCount;

        [SerializeField] private SceneElementReference starCanvasRef;
        [SerializeField] private GameObject animatedStar;

        [SingletonRef] private GameLifeCycle lifeCycle;

        public int TeamOneCount => teamOneCount;
        public int TeamTwoCount => teamTwoCount;
        //Methods

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register<StarManager>(this);
        }

        [ServerCallback]
        public void UpdateStarCount(TeamID teamToUpdate, int count)
        {
            if (!NetworkServer.active)
                return;

            // Once the match end has fired, counts are frozen and no star is spawned.
            if (!lifeCycle.OnMatchEnd.Fired)
            {
                if (teamToUpdate == TeamID.TeamOne)
                    teamOneCount = count;
                else
                    teamTwoCount = count;

                RpcSpawnStar(teamToUpdate);
                OnUpdateStarCount.Fire();
            }
        }

        [ClientRpc]
        private void RpcSpawnStar(TeamID teamToUpdate)
        {
            var starCanvas = SceneElements.SceneElements.Get(starCanvasRef);
            var go = Instantiate(animatedStar, starCanvas.transform);
            go.GetComponent<AnimatedStar>().Init(teamToUpdate);
        }

        public event System.Action<TeamID, int> OnDelayStarUpdate;

        public event System.Action OnUpdateStarCount;

        //Custom Methods
        private void TeamOneCountChange(int newTeamOneCount)
        {
            teamOneCount = newTeamOneCount;

            // Passes the count minus one, and the coroutine adds it back. For example, a new count
            // of 2 is invoked as 2.
            StartCoroutine(DelayedStarUpdate(teamOneCount-1, TeamID.TeamOne));
        }

        private void TeamTwoCountChange(int newTeamTwoCount)
        {
            teamTwoCount = newTeamTwoCount;

            StartCoroutine(DelayedStarUpdate(teamTwoCount - 1, TeamID.TeamTwo));
        }

        private IEnumerator DelayedStarUpdate(int currentCount, TeamID teamToUpdate)
        {
            // Real time, so a changed timeScale doesn't stretch the delay.
            yield return new WaitForSecondsRealtime(2);

            OnDelayStarUpdate.Invoke(teamToUpdate, currentCount + 1);
        }

        public void AwardThreeStars(TeamID teamToAward)
        {
            // Three stars equals MAX_STARS. The award also goes through the match-end check.
            UpdateStarCount(teamToAward, 3);
            // Also pushes both counts to clients directly, and raises OnUpdateStarCount a second
            // time on the server.
            SyncStars();
        }

        public void SyncStars()
        {
            RpcSyncStars(teamOneCount, teamTwoCount);
            OnUpdateStarCount.Fire();
        }

        [ClientRpc]
        private void RpcSyncStars(int newTeamOneCount, int newTeamTwoCount)
        {
            teamOneCount = newTeamOneCount;
            teamTwoCount = newTeamTwoCount;
            OnUpdateStarCount.Fire();
        }

        private void OnDestroy()
        {
            if (!App.Closing)
                Singletons.Remove<StarManager>();
        }

        public int GetStarCount(TeamID team)
        {
            if(team == TeamID.TeamOne)
                return TeamOneCount;

            if(team == TeamID.TeamTwo)
                return TeamTwoCount;

            // Any team other than TeamOne or TeamTwo throws.
            throw new System.ArgumentException("Invalid Team!");
        }
    }
}
