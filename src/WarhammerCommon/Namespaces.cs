// A namespace of the servers' shared library that a game file imports; none of its types is used.
namespace WarhammerCommon.Constants {}
