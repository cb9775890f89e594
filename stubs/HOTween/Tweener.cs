// Stand-in for HOTween's Tweener: moves public float/double/Vector3 fields or properties of a target (linear easing).
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween;

public class Tweener : ABSTweenComponent
{
    readonly object target;
    readonly float duration;
    readonly TweenParms parms;
    readonly TweenDelegate.TweenCallback onComplete;
    float elapsed;
    List<object> from;

    internal Tweener(object target, float duration, TweenParms parms, TweenDelegate.TweenCallback onComplete)
    {
        this.target = target;
        this.duration = duration;
        this.parms = parms;
        this.onComplete = onComplete;
    }

    internal override bool Step(ref float dt)
    {
        if (from == null) from = parms.props.ConvertAll(p => Access(p.name, null));
        float left = duration - elapsed;
        bool done = dt >= left - 1e-4f; // absorbs float error in summed frame times
        elapsed = done ? duration : elapsed + dt;
        dt = done ? Math.Max(0, dt - left) : 0;
        for (int i = 0; i < from.Count; i++)
        {
            var p = parms.props[i];
            Access(p.name, Move(from[i], p.value, p.relative, done ? 1 : elapsed / duration));
        }
        if (done && onComplete != null) onComplete();
        return done;
    }

    internal override void Rewind()
    {
        elapsed = 0;
        from = null;
    }

    // Reads the member, or sets it when a value is given.
    object Access(string name, object value)
    {
        MemberInfo m = target.GetType().GetMember(name)[0];
        if (value == null) return m is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)m).GetValue(target);
        if (m is PropertyInfo prop) prop.SetValue(target, value);
        else ((FieldInfo)m).SetValue(target, value);
        return value;
    }

    /// <summary>
    /// Progress is always linear here; HOTween shapes it by the EaseType given in TweenParms.
    /// </summary>
    static object Move(object start, object value, bool relative, float t)
    {
        if (!relative && t >= 1) return value;
        if (start is float f) return relative ? f + (float)value * t : f + ((float)value - f) * t;
        if (start is double d) return relative ? d + (double)value * t : d + ((double)value - d) * t;
        // Types other than float, double or Vector3 fail this cast; HOTween also tweens int,
        // Vector2, Color and Quaternion.
        Vector3 v = (Vector3)start;
        return relative ? v + (Vector3)value * t : Vector3.Lerp(v, (Vector3)value, t);
    }
}
