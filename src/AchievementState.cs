using SelroVan;

/// <summary>
/// Progress of one achievement as the server reports it (AchievementEvent).
/// </summary>
[SendableClass]
public class AchievementState
{
	[Data(code = 0)]
	public string strId;

	[Data(code = 1)]
	public int newProgress;

	[Data(code = 2)]
	public int maxProgress;
}
