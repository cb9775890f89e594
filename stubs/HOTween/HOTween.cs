// Stand-in for HOTween's HOTween: starts tweens; a hidden behaviour advances the playing ones each frame.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween;

public static class HOTween
{
    static readonly List<ABSTweenComponent> playing = new List<ABSTweenComponent>();
    static HOTweenComponent runner;

    public static Tweener To(object target, float duration, TweenParms parms)
    {
        var tweener = new Tweener(target, duration, parms, null);
        tweener.Play();
        return tweener;
    }

    public static void Kill() => playing.Clear();

    internal static void Add(ABSTweenComponent tween)
    {
        if (runner == null)
        {
            // First use, or everything was destroyed: drop what nothing advanced.
            playing.Clear();
            runner = new GameObject("HOTween").AddComponent<HOTweenComponent>();
            Object.DontDestroyOnLoad(runner.gameObject);
        }
        if (!playing.Contains(tween)) playing.Add(tween);
    }

    internal static void Remove(ABSTweenComponent tween) => playing.Remove(tween);

    internal static void Advance(float dt)
    {
        foreach (ABSTweenComponent tween in playing.ToArray())
        {
            float left = dt;
            // A callback may have killed tweens earlier this frame.
            if (playing.Contains(tween) && tween.Step(ref left)) playing.Remove(tween);
        }
    }
}
