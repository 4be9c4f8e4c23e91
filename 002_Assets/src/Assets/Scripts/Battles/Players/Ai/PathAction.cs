namespace Assets.Scripts.Battles.Players.Ai
{
    /// <summary>
    /// What the AI can do on a path: place turrets to attack, or place lanterns to take territory
    /// </summary>
    public enum PathAction
    {
        Attack,
        Lantern
    }
}
