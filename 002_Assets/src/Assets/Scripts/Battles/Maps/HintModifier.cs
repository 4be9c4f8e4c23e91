namespace Assets.Scripts.Battles.Maps
{
    /// <summary>
    /// How much a MapHint favours its region, from most to least likely (see MapHint.ModifierFromEnum)
    /// </summary>
    public enum HintModifier
    {
        Great,
        Good,
        Neutral,
        Bad,
        Terrible
    }
}
