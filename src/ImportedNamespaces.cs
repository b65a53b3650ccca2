// Namespaces the game's files import (ServerRequest, AnalyticsHelper, Utils) that hold nothing those files use.
namespace SelroVan.Cmd
{
}

namespace SelroVan.Users
{
}

namespace UI.Windows.MatchMaking
{
}
