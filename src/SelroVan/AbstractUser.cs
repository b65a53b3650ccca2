/*
 * Base for server-side users, AI or not, holding AFK state and a count of skipped turns, and
 * declaring account lookup, event delivery and an AI check.
 */
using SelroVan.Events;
using SelroVan.GameData;

namespace SelroVan
{
    public abstract class AbstractUser
    {
        public bool isAFK = false;
        public int turnsSkipped = 0;

        protected AbstractUser()
        {
        }

        public abstract AccountData GetAccountData();
        public abstract void SendServerEvent(AbstractEvent e);
        public abstract bool IsAi();
    }
}
