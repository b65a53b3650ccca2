/// <summary>The cells of the cards tables, shared by the lobby's screens.</summary>
public partial class LobbyUI
{
    public CardLevelsContainer2 cardLevelsContainerPrefab;

    private static ObjectsPool<CardLevelsContainer2> _cardLevelsContainersPool2;

    /// <summary>
    /// Built on the first call from the current lobby's transform and prefab, then shared by every
    /// caller through the static field.
    /// </summary>
    public static ObjectsPool<CardLevelsContainer2> GetCardLevelsContainersPool2()
    {
        if (_cardLevelsContainersPool2 == null)
        {
            LobbyUI lobby = Instance();
            _cardLevelsContainersPool2 = new ObjectsPool<CardLevelsContainer2>(lobby.transform, 0, lobby.cardLevelsContainerPrefab);
        }
        return _cardLevelsContainersPool2;
    }

    protected override void OnDestroy()
    {
        // Clearing the static field makes the next lobby build a fresh pool rather than reuse this
        // destroyed lobby's one.
        _cardLevelsContainersPool2 = null;
        base.OnDestroy();
    }
}
