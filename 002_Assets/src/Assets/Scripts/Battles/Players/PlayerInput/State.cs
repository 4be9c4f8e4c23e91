namespace Assets.Scripts.Battles.Players.PlayerInput
{
   /// <summary>
   /// What the player's input is doing now (kept by UserInputState)
   /// </summary>
   public enum State
   {
      Idle,
      Aiming,
      Canceling,
      Placing,
      NothingHappening = Idle
   }
}
