// Stand-in for the XNAnimation library: the game has "using XNAnimation.Media;" but calls nothing
// in it, so this internal placeholder only makes the namespace exist.
namespace XNAnimation.Media
{
    internal static class MediaNamespace
    {
    }
}
