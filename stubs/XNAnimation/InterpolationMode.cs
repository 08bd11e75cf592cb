// Stand-in for the XNAnimation library: how the animation controller blends between keyframes,
// written from the game's calls.
namespace XNAnimation
{
    public enum InterpolationMode
    {
        None,
        Linear,
        Cubic
    }
}
