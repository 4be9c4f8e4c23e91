namespace Assets.Scripts.Funding
{
    /// <summary>
    /// PREMIUM and SOFT share values with Gems and Gold, so a switch cannot list both names of a
    /// pair.
    /// </summary>
    public enum FundingType
    {
        Gold,
        Gems,
        AlienScience,
        BioScience,
        DarkScience,
        RoboticScience,
        // The store's currency codes: premium ("PR") is paid in gems, soft ("SO") in gold.
        PREMIUM = Gems,
        SOFT = Gold
    }
}
