// Stand-in for HOTween's Core.TweenDelegate: the callback type sequences call.
namespace Holoville.HOTween.Core;

public static class TweenDelegate
{
    public delegate void TweenCallback();
}
