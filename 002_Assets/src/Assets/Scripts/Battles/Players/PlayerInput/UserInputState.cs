/*
 * Holds the input state shared by the player's input components: the current mode, the aimer or
 * entity being handled, and flags for blocked placement and UI presses. Setting State records the
 * previous value and raises OnStateChange with the new one, even when the value has not changed.
 */
using System;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Players.PlayerInput
{
   [InputTag, PlayerTag]
   public class UserInputState : DJBehaviour
   {
      private State state;
      [NonSerialized] public bool PlacementIsBlocked;

      public State PreviousState { get; private set; }
      public event Action<State> OnStateChange;
      public State State
      {
         get => this.state;
         set
         {
            this.PreviousState = this.state;
            this.state = value;
            this.OnStateChange.Fire(this.state);
         }
      }

      public Aimer CurrentAimer { get; set; }
      public Entity CurrentEntity { get; set; }
      public bool PressingUI { get; set; }

      /// <summary>
      /// Returns false when there is no aimer or its health origin is not alive; it also resets
      /// State to Idle, which raises OnStateChange, and clears the aimer.
      /// </summary>
      public bool AimerIsValid()
      {
         if (this.CurrentAimer == null || CurrentAimer.GetComponent<HealthProxy>().Origin.Alive == false)
         {
            State = State.Idle;
            this.CurrentAimer = null;
            return false;
         }

         return true;
      }
   }
}
