namespace Assets.Scripts.Metagame
{
    // The player's currencies: gems (PlayFab "PR") and gold coins ("SO").
    public enum CurrencyDefinition
    {
        Gem,
        Coin
    }
}
