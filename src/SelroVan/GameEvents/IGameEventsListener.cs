/*
 * One callback through which a listener is handed a GameEvent.
 */
namespace SelroVan.GameEvents
{
    public interface IGameEventsListener
    {
        void OnGameEvent(GameEvent e);
    }
}
