// Stand-in for HOTween's EaseType: the easing names the game uses (all play as linear here).
namespace Holoville.HOTween;

public enum EaseType
{
    Linear,
    EaseOutCirc,
    EaseInQuad
}
