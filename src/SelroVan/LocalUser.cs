/*
 * User for the local player: events it sends go straight to the game logic's server-event handler,
 * and its account comes from ServerRequest.account.
 */
using SelroVan.Events;
using SelroVan.GameData;
using Photon;

namespace SelroVan
{
    public class LocalUser : AbstractUser
    {
        public override void SendServerEvent(AbstractEvent e)
        {
            ((IPhotonListener) SingletonOneScene<GameLogic>.Instance()).OnServerEvent(e);
        }

        public override AccountData GetAccountData()
        {
            return ServerRequest.account;
        }

        public override bool IsAi()
        {
            return false;
        }
    }
}
