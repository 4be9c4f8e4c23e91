namespace Assets.Scripts.Metagame.Campaign
{
    /// <summary>Which players an EntityStatMod applies to.</summary>
    public enum EntityStatModType
    {
        Players,
        Ai
    }
}
