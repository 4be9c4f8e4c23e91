/*
 * Lets the local player pick an entity from the hotbar and drop it into the world, while the
 * server performs the spawn. StartPlacement stores the chosen HotbarEntry, shows placement
 * restrictions and switches the shared UserInputState to Placing. PlaceItem checks the cursor
 * position with the player's EntityDropper and, if the spawn is allowed, sends CmdSpawnEntity;
 * EndPlacement then resets the hotbar visuals and the state. The dropper and the visualizer come
 * from the player object when PlayerReference reports it, which is what makes Ready true. An
 * ongoing placement also ends when the game raises OnShipsPlaced.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Players.Placement;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.UI.Hotbar;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Players.PlayerInput
{
   [InputTag, PlayerTag]
   public class UserHotbarInput : DJNetworkBehaviour
   {
      [ComponentRef] private UserInputState state;
      [ComponentRef] private PlayerReference player;

      private PlacementRestrictorVisualizer restrictorVisualizer;
      private EntityDropper dropper;

      private Entity selectedEntity;
      private HotbarEntry selectedHotbar;

      private bool ready = false;

      private static int kCmdCmdSpawnEntity;

      /// <summary>
      /// True only after the player object has supplied the dropper and the visualizer, and only
      /// while a client is active.
      /// </summary>
      public bool Ready
      {
         get
         {
            return this.ready && NetworkClient.active;
         }
      }

      /// <summary>
      /// Runs on the server and spawns through the server's own dropper at the position the client
      /// sent.
      /// </summary>
      [Command] private void CmdSpawnEntity(string id, Vector2 position)
      {
         this.dropper.TrySpawnEntity(id, position, 2f);
      }

      public void StartPlacement(HotbarEntry entry)
      {
         this.selectedHotbar = entry;
         this.selectedEntity = selectedHotbar.Data;

         // Restriction visuals are shown only when the entity's prefab carries a
         // PlacableLocationSelector.
         PlacableLocationSelector placeDis = this.selectedEntity.Prefab.GetComponent<PlacableLocationSelector>();
         if (placeDis)
            this.restrictorVisualizer.VisualizeRestriction(placeDis);

         this.state.CurrentEntity = selectedEntity;
         this.state.State = State.Placing;
      }

      /// <summary>
      /// Stores the inverse as PlacementIsBlocked and, when an entry is selected, updates that
      /// entry's look.
      /// </summary>
      public void SetWouldPlaceItem(bool would)
      {
         this.state.PlacementIsBlocked = !would;

         if (this.selectedHotbar)
            this.selectedHotbar.SetWouldPlace(would);
      }

      public void PlaceItem()
      {
         this.Assert(state.State == State.Placing, "Tried to place the selected hotbar item from the wrong state! " + state.State);
         this.Assert(state.CurrentEntity != null, "Tried to place while the current entity is null!");
         this.Assert(selectedEntity != null, "Tried to place while the selected entity is null!");
         
         bool placeItem = false;

         Vector2 pos = PlayerInput.MousePosition;
         // pos is passed by ref, so whatever position CanSpawnEntity leaves in it is the one sent
         // to the server.
         if (this.dropper.CanSpawnEntity(selectedEntity.ID, ref pos, 4f))
         {
            placeItem = true;
            CallCmdSpawnEntity(selectedEntity.ID, pos);
         }

         // Placement ends whether or not the spawn was allowed, and placeItem tells EndPlacement
         // which hotbar animation to play.
         EndPlacement(placeItem);
      }

      /// <summary>
      /// A placed entry that cycles slides up from the bar, and any other entry ends its placement.
      /// The input state is reset only if it is still Placing, so a call from another state leaves
      /// that state unchanged.
      /// </summary>
      public void EndPlacement(bool willPlace)
      {
         if (this.selectedHotbar != null)
         {
            if (!willPlace || !this.selectedHotbar.DoCycling)
               this.selectedHotbar.EndPlacement();
            else
               this.selectedHotbar.SlideUpFromBar();
         }
         this.restrictorVisualizer.HideVisual();
         this.selectedHotbar = null;

         if (state.State == State.Placing)
         {
            state.CurrentEntity = null;
            state.State = State.Idle;
         }
      }

      protected override void Awake()
      {
         base.Awake();

         player.OnSetPlayer.Event += (GameObject p) => 
         {
            this.restrictorVisualizer = p.GetComponent<PlacementRestrictorVisualizer>();
            this.dropper = p.GetComponent<EntityDropper>();
            this.ready = true;
         };

         this.Singletons.Depend<GameLifeCycle>((GameLifeCycle glc) =>
         {
            // Ends an ongoing placement as though the item had been placed.
            glc.OnShipsPlaced.Event += () => 
            {
               if (state.State == State.Placing)
                  EndPlacement(true);
            };
         });
      }

      private void UNetVersion()
      {
      }

      protected static void InvokeCmdCmdSpawnEntity(NetworkBehaviour obj, NetworkReader reader)
      {
         if (!NetworkServer.active)
         {
            Debug.LogError("Command CmdSpawnEntity called on client.");
            return;
         }

         ((UserHotbarInput)obj).CmdSpawnEntity(reader.ReadString(), reader.ReadVector2());
      }

      /// <summary>
      /// On a client that is also the server, the command runs directly. Otherwise the message is
      /// built as a leading short of 0, the Command message type, the command id, the netId, the
      /// entity id and the position, and it is sent on channel 0. This write order must match the
      /// reads in InvokeCmdCmdSpawnEntity.
      /// </summary>
      public void CallCmdSpawnEntity(string id, Vector2 position)
      {
         if (!NetworkClient.active)
         {
            Debug.LogError("Command function CmdSpawnEntity called on server.");
            return;
         }

         if (this.isServer)
         {
            this.CmdSpawnEntity(id, position);
            return;
         }

         NetworkWriter writer = new NetworkWriter();
         writer.Write((short)0);
         writer.Write((short)MsgType.Command);
         writer.WritePackedUInt32((uint)kCmdCmdSpawnEntity);
         writer.Write(GetComponent<NetworkIdentity>().netId);
         writer.Write(id);
         writer.Write(position);
         this.SendCommandInternal(writer, 0, "CmdSpawnEntity");
      }

      /// <summary>
      /// Registers the spawn command handler under its id.
      /// </summary>
      static UserHotbarInput()
      {
         kCmdCmdSpawnEntity = 1162856293;
         RegisterCommandDelegate(typeof(UserHotbarInput), kCmdCmdSpawnEntity, InvokeCmdCmdSpawnEntity);
         NetworkCRC.RegisterBehaviour("UserHotbarInput", 0);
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
