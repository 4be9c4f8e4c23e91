/*
 * Drives drag-to-aim for a pressed tower on the client and mirrors it to the server. TowerPressed,
 * raised by UserTowerInput, saves the aimer's starting aim, presses it and enters Canceling. After
 * that, each Update switches between Canceling and Aiming depending on whether the cursor has
 * moved in world space; while aiming it derives direction and power from the cursor and zooms the
 * camera. Releasing the mouse calls StopAiming, which either fires through UserAbilityInput or
 * restores the saved aim, and returns the shared UserInputState to Idle. CmdUpdateAim sends aim at
 * most every SyncCooldown seconds unless forced, and the server applies it only to its own team's
 * towers.
 */
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using Assets.Scripts.Battles.Entities.Healths;
using RalneVia;

namespace Assets.Scripts.Battles.Players.PlayerInput
{
   /// <summary>This script handles all aiming related input stuff.</summary>
   [InputTag, PlayerTag]
   public partial class UserAimInput : DJNetworkBehaviour
   {
      /// <summary>Defines how quickly (in seconds) the player's client is allowed to sync its own aiming to the server.</summary>
      public const float SyncCooldown = .2f;

      /// <summary>
      /// The world distance at which power reaches the aimer's full Velocity; longer drags are
      /// clamped to it.
      /// </summary>
      [SerializeField] private float maxPowerDistance;
      [SerializeField] private GameObject cancelIndicator;

      [ComponentRef] private UserInputState state;
      [ComponentRef] private UserTowerInput towerInput;
      [ComponentRef] private UserTowerInputInfo towerInfo;
      [ComponentRef] private UserAbilityInput abilityInput;
      private CameraZoom cameraZoom;

      /// <summary>
      /// The aim the tower had when it was pressed; cancelling puts it back.
      /// </summary>
      private float originalPower;
      private Vector2 originalDirection;
      /// <summary>
      /// Counts down only in the Aiming branch of Update, and once it reaches zero the next
      /// UpdateAim is sent to the server.
      /// </summary>
      private float curSyncCooldown;
      private Team team;

      /// <summary>
      /// Set when the aimed tower dies and StopAiming left the camera zoomed; the next mouse-up
      /// ends the zoom.
      /// </summary>
      private bool unlockCameraOnLetGo;

      private static int kCmdCmdUpdateAim;
      private static int kCmdCmdPress;

      #region PowerManipulation
      /// <summary>
      /// On a client it sends the aim when forced or when the cooldown has run out, then resets the
      /// cooldown to SyncCooldown. In every case it applies the aim to the local aimer.
      /// </summary>
      private void UpdateAim(Aimer aimer, Vector2 newDirection, float newPower, bool syncToServer, bool canceling)
      {
         if (NetworkClient.active)
         {
            if (syncToServer || curSyncCooldown <= 0)
            {
               curSyncCooldown = SyncCooldown;
               
               CmdUpdateAim(aimer.gameObject, newDirection, newPower, canceling);
            }
         }
         aimer.UpdateAim(newDirection, newPower, true, canceling, true);
      }

      /// <summary>
      /// Runs on the server and ignores the call until the team is known, when the tower is gone,
      /// or when the tower belongs to another team.
      /// </summary>
      [Command] private void CmdUpdateAim(GameObject tower, Vector2 newDirection, float newPower, bool canceling)
      {
         if (!team || !tower)
            return;

         if (tower.GetComponent<TeamProxy>().Origin.TeamIdentifier == team.TeamIdentifier)
         {
            this.UpdateAim(tower.GetComponent<Aimer>(), newDirection, newPower, false, canceling);
         }
      }

      void Update()
      {
         if (NetworkServer.active)
            return;

         // Mouse-up is handled before the state checks, so a release ends aiming in the same
         // frame.
         if (Input.GetMouseButtonUp(0))
         {
            if (state.CurrentAimer)
               this.StopAiming(true);

            if (unlockCameraOnLetGo)
            {
               unlockCameraOnLetGo = false;
               this.UnlockCamera();
            }
         }

         // AimerIsValid itself resets the state to Idle and clears the aimer when the tower is
         // gone or dead, so the rest of the frame is skipped.
         if (state.State == State.Aiming || state.State == State.Canceling)
         {
            if (!state.AimerIsValid())
               return;
         }

         // While aiming, if the cursor is back in the press area and cancelling is allowed, the
         // aim snaps back to the saved aim with a forced sync and the cancel indicator is shown on
         // the tower.
         if (state.State == State.Aiming && towerInfo.AllowedToCancel && !towerInfo.WorldSpaceMoved)
         {
            this.UpdateAim(state.CurrentAimer, originalDirection, originalPower, true, true);
            state.State = State.Canceling;
            cancelIndicator.transform.position = state.CurrentAimer.transform.position;
            cancelIndicator.SetActive(true);
         }

         // Once the cursor leaves the press area again, aiming resumes from the aimer's current
         // aim with a forced sync.
         if (state.State == State.Canceling && towerInfo.WorldSpaceMoved)
         {
            this.UpdateAim(state.CurrentAimer, state.CurrentAimer.Direction, state.CurrentAimer.Power, true, false);
            state.State = State.Aiming;
            cancelIndicator.SetActive(false);
         }

         // While canceling, the saved aim is held each frame without forcing a sync.
         if (state.State == State.Canceling)
         {
            this.UpdateAim(state.CurrentAimer, originalDirection, originalPower, false, true);
            if (towerInfo.AllowedToCancel)
            {
               cancelIndicator.transform.position = state.CurrentAimer.transform.position;
               cancelIndicator.SetActive(true);
            }
         }

         // The direction points from the cursor toward the tower, opposite the drag. For example,
         // with maxPowerDistance 4, a drag of 2 and Velocity 10, the ratio is 0.5 and the power is
         // 5; a drag of 6 clamps to 1 and gives power 10. The zoom uses the same 0 to 1 ratio.
         if (state.State == State.Aiming)
         {
            Vector2 mousePos = PlayerInput.MousePosition;
            Vector2 dir = (this.state.CurrentAimer.transform.position - (Vector3)mousePos).normalized;
            float distance = Mathf.Clamp01(towerInfo.WorldDistance / maxPowerDistance);

            float power = distance * state.CurrentAimer.Velocity;

            this.curSyncCooldown -= Time.deltaTime;
            this.UpdateAim(state.CurrentAimer, dir, power, false, false);
            this.cameraZoom.SetZoomAroundTransform(distance, state.CurrentAimer.transform);
         }
      }

      private void UnlockCamera()
      {
         if (NetworkServer.active)
            return;

         this.cameraZoom.EndZooming();
      }

      /// <summary>
      /// Outside Aiming and Canceling it only hides the indicator. Otherwise it unhooks the death
      /// handler. A valid aiming release syncs the final aim and fires; any other case restores the
      /// saved aim. It then un-presses the aimer and returns to Idle.
      /// </summary>
      public void StopAiming(bool unlockCamera)
      {
         cancelIndicator.SetActive(false);
         Aimer aimer = state.CurrentAimer;

         if (state.State == State.Aiming || state.State == State.Canceling)
         {
            if (unlockCamera)
            {
               this.UnlockCamera();
            }

            if (aimer)
            {
               aimer.GetComponent<Health>().OnDeathEvt -= this.OnTowerDeath;

               if (state.State == State.Aiming)
               {
                  if (this.abilityInput.CanActivate())
                  {
                     this.UpdateAim(aimer, aimer.Direction, aimer.Power, true, false);
                     this.abilityInput.Activate();
                  }
                  else
                  {
                     this.CancelAim();
                  }
               }
               else // if a click was performed while canceling and the mouse is still within the cancellation area, ignore it.
               {
                  this.CancelAim();
               }

               // state.CurrentAimer is still the same object as aimer at this point.
               Press(state.CurrentAimer, false);
               state.CurrentAimer = null;
            }


            state.State = State.Idle;
         }
      }

      #endregion
      #region Selection
      [Command] private void CmdPress(GameObject turret, bool press)
      {
         turret.GetComponent<Aimer>().Press(press);
      }

      /// <summary>
      /// Sends the press to the server and applies it to the local aimer as well.
      /// </summary>
      private void Press(Aimer aimer, bool press)
      {
         CmdPress(aimer.gameObject, press);
         aimer.Press(press);
      }

      /// <summary>
      /// Forcing Canceling first makes StopAiming restore the saved aim instead of firing the
      /// ability when the match ends mid-drag.
      /// </summary>
      private void OnMatchEnd(TeamID winner)
      {
         state.State = State.Canceling;
         this.unlockCameraOnLetGo = false;
         this.StopAiming(true);
      }

      /// <summary>
      /// The camera is left zoomed here; the next mouse-up unlocks it.
      /// </summary>
      private void OnTowerDeath()
      {
         this.unlockCameraOnLetGo = true;
         this.StopAiming(false);
         state.CurrentAimer = null;
      }

      /// <summary>
      /// Restores the saved aim and forces it to the server, after the aimer's own cancel handling.
      /// </summary>
      private void CancelAim()
      {
         state.CurrentAimer.DoCancel();
         this.UpdateAim(state.CurrentAimer, originalDirection, originalPower, true, true);
      }
      #endregion

      /// <summary>
      /// Accepts a press only when idle and not on the UI; a tower without an Aimer just clears the
      /// current aimer.
      /// </summary>
      private void TowerPressed(GameObject tower)
      {
         if (state.State != State.Idle)
            return;

         if (state.PressingUI)
            return;

         Aimer aimer = tower.GetComponent<Aimer>();

         if (aimer == null)
         {
            state.CurrentAimer = null;
            return;
         }

         this.originalDirection = aimer.Direction;
         this.originalPower = aimer.Power;

         Press(aimer, true);
         this.UpdateAim(aimer, aimer.Direction, aimer.Power, true, false);

         state.CurrentAimer = aimer;
         // Starts in Canceling, so aiming begins only once the drag leaves the press area.
         state.State = State.Canceling;

         tower.GetComponent<Health>().OnDeathEvt += this.OnTowerDeath;
      }

      void Start()
      {
         // cameraZoom is filled once CameraManager exists; the aiming branch of Update relies on
         // it.
         this.Singletons.Depend<CameraManager>((CameraManager cam) =>
         {
            this.cameraZoom = cam.CameraZoom;
         });

         GetComponent<Entities.PlayerReference>().OnSetPlayer.Event += (GameObject p) => 
         {
            this.team = p.GetComponent<Team>();
         };

         towerInput.OnTowerPressed += this.TowerPressed;

         this.Singletons.Get<GameLifeCycle>().OnMatchEnd += this.OnMatchEnd;

         if (NetworkServer.active)
            this.enabled = false;
      }

      private void UNetVersion()
      {
      }

      /// <summary>
      /// The server reads the fields in the order the command writes them: tower, direction, power,
      /// then the canceling flag.
      /// </summary>
      protected static void InvokeCmdCmdUpdateAim(NetworkBehaviour obj, NetworkReader reader)
      {
         if (!NetworkServer.active)
         {
            Debug.LogError("Command CmdUpdateAim called on client.");
            return;
         }

         ((UserAimInput)obj).CmdUpdateAim(reader.ReadGameObject(), reader.ReadVector2(), reader.ReadSingle(), reader.ReadBoolean());
      }

      protected static void InvokeCmdCmdPress(NetworkBehaviour obj, NetworkReader reader)
      {
         if (!NetworkServer.active)
         {
            Debug.LogError("Command CmdPress called on client.");
            return;
         }

         ((UserAimInput)obj).CmdPress(reader.ReadGameObject(), reader.ReadBoolean());
      }

      /// <summary>
      /// Registers both command handlers so the server can route incoming messages by their ids.
      /// </summary>
      static UserAimInput()
      {
         kCmdCmdUpdateAim = -1240364596;
         RegisterCommandDelegate(typeof(UserAimInput), kCmdCmdUpdateAim, InvokeCmdCmdUpdateAim);
         kCmdCmdPress = -1211920813;
         RegisterCommandDelegate(typeof(UserAimInput), kCmdCmdPress, InvokeCmdCmdPress);
         NetworkCRC.RegisterBehaviour("UserAimInput", 0);
      }

      public override bool OnSerialize(NetworkWriter writer, bool forceAll)
      {
         bool wrote = false;
         bool baseWrote = base.OnSerialize(writer, forceAll);
         return wrote | baseWrote;
      }

      public override void OnDeserialize(NetworkReader reader, bool initialState)
      {
         base.OnDeserialize(reader, initialState);
      }
   }
}
