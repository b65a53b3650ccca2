/// <summary>
/// Card craft groups (CardData.craftGroup) the game names.
/// </summary>
public static class CardManager
{
	public static class CardGroup
	{
		public const int Legendary = 1;
	}
}
