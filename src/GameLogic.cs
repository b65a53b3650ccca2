/// <summary>
/// The client's battle controller. Only the part the battle rules call is here so far; the client
/// side fills in the rest (the class is partial for that). Offline the human plays team 0.
/// </summary>
public partial class GameLogic : SingletonOneScene<GameLogic>
{
    private int _ourTeam;

    public bool IsOurTeam(int team)
    {
        return team == _ourTeam;
    }
}
