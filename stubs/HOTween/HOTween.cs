// Stand-in for HOTween (Holoville.HOTween): not that library. The game imports Holoville.HOTween and
// Holoville.HOTween.Plugins but uses nothing from them; this one empty type only makes both namespaces exist.
namespace Holoville.HOTween.Plugins
{
    public static class NotUsed { }
}
