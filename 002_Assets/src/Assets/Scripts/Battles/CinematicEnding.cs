/*
 * Plays the end-of-match sequence on clients. Castles whose entity ID matches castleId are
 * remembered per team as they spawn. When the match ends, a coroutine hides the top and bottom
 * bars and raises the UI blocker. Unless there is no winner, it then slows time while gliding and
 * zooming the camera toward the losing team's castle for cutsceneTime real seconds. Finally it
 * plays the outcome message in and out and opens the end screen for the winner and the local
 * player's team.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.MatchOpening;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.SceneElements;
using Assets.Scripts.UI;
using Assets.Scripts.Utilities.Activating;
using Assets.Scripts.Utilities.CustomYields;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles {
public class CinematicEnding : DJBehaviour
{
    [SerializeField]
    [Range(0f, 10f)]
    float cutsceneTime = 5;

    [SerializeField]
    float cameraAcceleration = 0.5f;

    [SerializeField]
    float immediateTimeScaleOnStart = 0.75f;

    [SerializeField]
    float timeDeceleration = 0.5f;

    [SerializeField]
    float zoomLevel;

    [SerializeField]
    EntityId castleId;

    [SerializeField]
    float timeToShowOutcome = 2;

    [SerializeField]
    SceneElementReference topBarRef;
    [SerializeField]
    SceneElementReference bottomBarRef;
    [SerializeField]
    SceneElementReference uiBlockerRef;

    private Dictionary<TeamID, GameObject> playerCastles;

    //Start is called just before any of the Update methods is called the first time.
    private void Start()
    {
        // A castle spawned again for the same team replaces the earlier entry.
        Singletons.Get<GlobalEntitySpawner>().OnEntitySpawned += (entity =>
        {
            if (entity.GetComponent<EntityReference>().UnityID == castleId)
            {
                playerCastles[entity.GetComponent<Team>().TeamIdentifier] = entity;
            }
        });

        Singletons.Get<GameLifeCycle>().OnMatchEnd.Event += (winner =>
        {
            StartCoroutine(MatchEndCinema(winner));
        });
    }

    /// <summary>
    /// Filled in the constructor so the dictionary exists before Start subscribes to spawns.
    /// </summary>
    public CinematicEnding()
    {
        playerCastles = new Dictionary<TeamID, GameObject>();
    }

    private IEnumerator MatchEndCinema(TeamID winner)
    {
        if (NetworkClient.active)
        {
            Animator topBarAnimator = SceneElements.SceneElements.Get(topBarRef).GetComponent<Animator>();
            topBarAnimator.SetBool("show", false);

            GameObject bottomBar = SceneElements.SceneElements.Get(bottomBarRef);
            bottomBar.GetComponent<EntranceBottomBarSlideIn>().HideBottomBar();

            GameObject uiBlocker = SceneElements.SceneElements.Get(uiBlockerRef);
            Activator.Request(this, uiBlocker, true);

            // A match with no winner skips the camera sequence and goes straight to the outcome
            // message.
            if (winner != TeamID.NULL_TEAM) { 
                float progress = 0;

                GameObject mainCameraObject = Singletons.Get<CameraManager>().gameObject;
                Camera cameraManager = mainCameraObject.GetComponent<CameraManager>().Camera;

                Time.timeScale = immediateTimeScaleOnStart;

                yield return null;

                Vector3 startPosition = mainCameraObject.transform.position;
                Vector3 endPosition = Vector3.zero;
                // Both castles are needed to pick the loser's; otherwise the camera heads for the
                // world origin at its own depth.
                if (playerCastles.Count > 1)
                {
                    // Winner TeamOne sends the camera to TeamTwo's castle; any other winner sends
                    // it to TeamOne's.
                    GameObject castle = (winner == TeamID.TeamOne) ? playerCastles[TeamID.TeamTwo] : playerCastles[TeamID.TeamOne];
                    endPosition = castle.transform.position;
                }
                endPosition.z = mainCameraObject.transform.position.z;
                
                float startingZoom = cameraManager.orthographicSize;

                // Runs on unscaled time because the time scale is falling toward 0.001, so
                // progress counts real seconds. Each frame the camera covers cameraAcceleration
                // times the frame delta of the remaining distance, e.g. 0.5 × 0.016 = 0.8%, so it
                // slows as it nears the castle.
                while (progress <= cutsceneTime)
                {
                    progress += Time.unscaledDeltaTime;

                    mainCameraObject.transform.position = Vector3.Lerp(mainCameraObject.transform.position, 
                        endPosition, cameraAcceleration * Time.unscaledDeltaTime);
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 0.001f, timeDeceleration * Time.unscaledDeltaTime);

                    // Zoom follows the share of the distance already covered: halfway there gives
                    // the midpoint between the starting size and zoomLevel.
                    cameraManager.orthographicSize = Mathf.Lerp(startingZoom, zoomLevel,
                        Vector3.Distance(startPosition, mainCameraObject.transform.position) /
                        Vector3.Distance(startPosition, endPosition));

                    yield return null;
                }
            }
                
            OutcomeMessage outcomeMessage;
            outcomeMessage = Singletons.Get<OutcomeMessage>();
            outcomeMessage.ShowOutcome(winner);
            yield return new WaitForAnimation(outcomeMessage.outComeAnimator, "ShowOutcome");
            // A real-time wait, since Time.timeScale may still be near 0.001 here.
            yield return new WaitForSecondsRealtime(timeToShowOutcome);

            outcomeMessage.HideOutcome();
            yield return new WaitForAnimation(outcomeMessage.outComeAnimator, "HideOutcome");
            outcomeMessage.gameObject.SetActive(false);

            TeamID myTeam =
                Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier;

            Singletons.Get<EndScreenDisplay>().ShowEndScreen(winner, myTeam);   
        }
    }
}
}
