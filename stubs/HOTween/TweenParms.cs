// Stand-in for HOTween's TweenParms: the fields/properties a tween moves and where to.
using System.Collections.Generic;

namespace Holoville.HOTween;

public class TweenParms
{
    internal readonly List<(string name, object value, bool relative)> props = new List<(string, object, bool)>();

    // Tweens the public field or property 'name' to value (by value when relative).
    public TweenParms Prop(string name, object value, bool isRelative = false)
    {
        props.Add((name, value, isRelative));
        return this;
    }

    // All easing is linear here.
    public TweenParms Ease(EaseType easeType) => this;
}
