/*
 * Counts down a placement timer once the game allows ship placing and, when it runs out on the
 * server, spawns this player's castle at the map's default castle spot, mirrored in X for team
 * two. The server starts the coroutine locally and through an RPC on clients, and clients show and
 * refresh a countdown popup each second. StopCountDown halts the timer, and the server tells
 * clients how many ships were placed so the castle message can be re-enabled when none were. With
 * the auto-place developer option on, the castle is placed as soon as the map spawns and no
 * countdown is wired.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.MessagePopUp;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.SceneElements;
using RalneVia;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Developer
{
    public class AutoPlaceShip : DJNetworkBehaviour
    {
        [SerializeField]
        private PlaceholderId dynamicValue;
        [SerializeField]
        private ContentId placeShipContent;
        [SerializeField]
        private float timeToPlace = 10;
        [SerializeField]
        private DeveloperOption autoPlace;

        private float timeLeft;
        /// <summary>
        /// A single enumerator is created in Start and reused, so StopCoroutine stops the same
        /// routine that was started.
        /// </summary>
        private IEnumerator timerRoutine;
        private WaitForSeconds oneSecondWait = new WaitForSeconds(1);
        private MapData mapData;
        private MessagePopUp messagePopUp;
        private GameLifeCycle gameLifeCycle;
        private bool countDownStarted;
        [SerializeField]
        private SceneElementReference castleMessageSceneElement;

        void Start()
        {
            timerRoutine = CountDown();
            timeLeft = timeToPlace;

            messagePopUp = Singletons.TryGet<MessagePopUp>();

            // Whenever a network client is active, or the cheat has taken over placement, the
            // lifecycle and map events are not hooked here.
            if (NetworkClient.active || DevCheat())
                return;

            gameLifeCycle = Singletons.Get<GameLifeCycle>();
            gameLifeCycle.OnAllowPlacingShips += StartCountDown;

            Singletons.Get<MapSelector>().OnMapSpawned += MapSpawned;
        }

        void MapSpawned(GameObject map)
        {
            mapData = map.GetComponent<MapData>();
        }

        IEnumerator CountDown()
        {
            var placeholderReplacements = new PlaceholderMap();

            // The placeholder reads timeLeft each time it is evaluated, so UpdateMessage shows the
            // current number of seconds.
            placeholderReplacements[dynamicValue] = () => (int)timeLeft;

            if (NetworkClient.active)
                messagePopUp.ShowMessage(placeShipContent, placeholderReplacements, timeLeft + 2, 0.7f);

            // One second passes before the loop starts, so with timeToPlace at 10 placement
            // happens about 11 seconds after the start.
            yield return oneSecondWait;
            while (timeLeft > 0)
            {
                yield return oneSecondWait;
                timeLeft--;
                if (NetworkClient.active)
                    messagePopUp.UpdateMessage();
            }
            if (NetworkServer.active)
            {
                PlaceShip();
            }
        }

        void StartCountDown()
        {
            // No countdown runs on maps without a default castle placement; this depends on
            // MapSpawned having set mapData first.
            if (mapData.DefaultCastlePlacement == null)
                return;

            countDownStarted = true;
            StartCoroutine(timerRoutine);
            // Spawned gates the RPC so it is sent only once this object exists on the network.
            if (Spawned)
                RpcStartCountDown();
        }

        [ClientRpc]
        void RpcStartCountDown()
        {
            StartCoroutine(timerRoutine);
        }

        public void StopCountDown()
        {
            if (countDownStarted)
            {
                StopCoroutine(timerRoutine);
                if (NetworkServer.active && Spawned)
                    RpcStopCountDown(Singletons.Get<ShipPlacementChecker>().PlacedCount);
            }
        }

        [ClientRpc]
        void RpcStopCountDown(int placedCount)
        {
            // A placedCount of zero re-enables the castle message text.
            if (placedCount == 0)
                SceneElements.SceneElements.Get(castleMessageSceneElement).gameObject.GetComponent<TextMeshProUGUI>().enabled = true;
            messagePopUp.ForceHide();

            StopCoroutine(timerRoutine);
        }

        void PlaceShip()
        {
            if (!NetworkServer.active)
                return;

            string castleID = GetComponent<StandardEntityHand>().CastleId.Id;
            Transform placement = mapData.GetComponent<MapData>().DefaultCastlePlacement;

            if (placement == null)
                return;
            Vector3 position = placement.position;

            // Team two mirrors the spot across X = 0, e.g. x = 5 becomes -5.
            if (GetComponent<Team>().TeamIdentifier == TeamID.TeamTwo)
            {
                position.x *= -1;
            }

            GetComponent<EntityDropper>().TrySpawnEntity(castleID, position);
        }

        bool DevCheat()
        {
            if (autoPlace.Value)
            {
                // Subscribes through the event's Event member and places the castle as soon as the
                // map exists, bypassing the countdown.
                Singletons.Get<MapSelector>().OnMapSpawned.Event += (map) =>
                {
                    mapData = map.GetComponent<MapData>();
                    PlaceShip();
                    
                };
                return true;
            }
            return false;
        }
    }
}
