// Namespaces the game's files import (AnalyticsHelper, Utils) that hold nothing those files use.
namespace SelroVan.Cmd
{
}

namespace UI.Windows.MatchMaking
{
}
