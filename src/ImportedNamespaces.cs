// Namespaces that files import but whose types none of them uses any more.
namespace Events {}
namespace SelroVan.Cmd {}
namespace SelroVan.Leagues {}
namespace SelroVan.Model {}
namespace SelroVan.Unity {}
namespace SelroVan.UseLogicClasses {}
namespace SelroVan.Users {}
namespace UI.Windows.MatchMaking {}
namespace WarhammerCommon.Controller {}
namespace WarhammerCommon.RPS.MiniwarServer {}
namespace WarhammerCommon.Network.Messages {}
