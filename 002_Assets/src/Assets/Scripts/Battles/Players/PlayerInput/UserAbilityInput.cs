/*
 * Decides on the client whether letting go of an aimed tower should fire its ability, and asks the
 * server to fire it. CanActivate reads the shared UserInputState and UserTowerInputInfo. It needs
 * a held aimer and a cursor that has moved in world space, and on mobile it refuses a release that
 * is sliding off the screen edge. Activate lets the tower's AbilityManager veto the shot on the
 * client before it sends CmdActivate. The server honours that command only for towers of this
 * player's team, which is learned when PlayerReference reports the player object.
 */
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Teams;
using RalneVia;

namespace Assets.Scripts.Battles.Players.PlayerInput
{
   [AbilityTag, InputTag, PlayerTag]
   public partial class UserAbilityInput : DJNetworkBehaviour
   {
      /// <summary>
      /// Multiplied by Screen.width and used as the margin on all four edges, top and bottom
      /// included; for example, 0.05 on a 1920-pixel-wide screen gives a 96-pixel band.
      /// </summary>
      [SerializeField, Tooltip("Distance from edge of screen to check if the player's finger has slid off the edge. Defined in a ratio of screen width.")]
      private float edgeSlideDetectDistance;
      [SerializeField, Tooltip("Speed that a player's finger must be moving to consider it to have slid off the edge.")]
      private float edgeSlideDetectSpeed;

      [ComponentRef] private UserInputState state;
      [ComponentRef] private UserTowerInputInfo towerInfo;
      private Team team;

      private static int kCmdCmdActivate;

      /// <summary>
      /// Runs on the server. It does nothing until the player's team is known or once the tower
      /// object is gone, and it compares the tower's TeamProxy origin so that only the team's own
      /// towers are activated.
      /// </summary>
      [Command] public void CmdActivate(GameObject tower)
      {
         if (!team || !tower)
            return;

         if (tower.GetComponent<TeamProxy>().Origin.TeamIdentifier == team.TeamIdentifier)
         {
            tower.GetComponent<AbilityManager>().TryActivate();
         }
      }

      public bool CanActivate()
      {
         if (state.CurrentAimer == null)
            return false;

         if (!towerInfo.WorldSpaceMoved)
            return false;

         // The check continues if the cursor moved on screen or if cancelling is allowed; it stops
         // only when neither holds.
         if (!towerInfo.ScreenSpaceMoved && !towerInfo.AllowedToCancel)
            return false;

         if (IsSlidingOffEdge())
            return false;

         return true;
      }

      public void Activate()
      {
         // The veto callback clears this flag, and the flag is read straight after the call, so
         // only a handler that invokes the callback during RaiseOnClientTryActivate blocks the
         // command.
         bool allowed = true;
         state.CurrentAimer.gameObject.GetComponent<AbilityManager>().RaiseOnClientTryActivate(state.CurrentAimer.Direction, () =>
         {
            allowed = false;
         });

         if (allowed)
         {
            CmdActivate(state.CurrentAimer.gameObject);
         }
      }

      /// <summary>
      /// Always false off mobile. Inside the margin band it is false; inside the edge band it is
      /// true only when the cursor moves faster than edgeSlideDetectSpeed.
      /// </summary>
      private bool IsSlidingOffEdge()
      {
         if (!Application.isMobilePlatform)
            return false;

         float dist = Screen.width * this.edgeSlideDetectDistance;

         Vector2 position = Input.mousePosition;

         // For example, with a width of 1000 and a ratio of 0.1 the band is 100, so a touch at x =
         // 50 falls in the edge band and the velocity decides.
         if (position.x > dist && position.x < Screen.width - dist)
            if (position.y > dist && position.y < Screen.height - dist)
               return false;

         return towerInfo.CursorVelocity.magnitude > this.edgeSlideDetectSpeed;
      }

      protected override void Awake()
      {
         base.Awake();

         GetComponent<Entities.PlayerReference>().OnSetPlayer.Event += (GameObject p) => 
         {
            this.Assert(p != null);
            this.team = p.GetComponent<Team>();
         };

         // Input is handled only on clients, so the server's instance disables itself.
         if (NetworkServer.active)
            this.enabled = false;
      }

      private void UNetVersion()
      {
      }

      /// <summary>
      /// The server's entry point for the command reads the tower object from the message and calls
      /// CmdActivate; if no server is active it only logs the error.
      /// </summary>
      protected static void InvokeCmdCmdActivate(NetworkBehaviour obj, NetworkReader reader)
      {
         if (!NetworkServer.active)
         {
            Debug.LogError("Command CmdActivate called on client.");
            return;
         }

         ((UserAbilityInput)obj).CmdActivate(reader.ReadGameObject());
      }

      /// <summary>
      /// Registers the handler under the command's id so that incoming CmdActivate messages are
      /// routed to InvokeCmdCmdActivate.
      /// </summary>
      static UserAbilityInput()
      {
         kCmdCmdActivate = 736823454;
         RegisterCommandDelegate(typeof(UserAbilityInput), kCmdCmdActivate, InvokeCmdCmdActivate);
         NetworkCRC.RegisterBehaviour("UserAbilityInput", 0);
      }

      /// <summary>
      /// This behaviour adds no synced state of its own, so only what the base class writes is
      /// reported.
      /// </summary>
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
