namespace Assets.Scripts.Tutorial.Dude
{
	/// <summary>
	/// Vertical place of the dude on the screen, or of his speech bubble next to him.
	/// </summary>
	public enum Position
	{
		Top,
		Middle,
		Bottom
	}
}
