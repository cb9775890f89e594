// Stand-in for HOTween's Sequence: plays appended tweens, callbacks and intervals in order, optionally looping.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween;

public class Sequence : ABSTweenComponent
{
    readonly List<ABSTweenComponent> items = new List<ABSTweenComponent>();
    readonly int loops;
    int index, loopsDone;

    public Sequence() : this(new SequenceParms())
    {
    }

    public Sequence(SequenceParms parms)
    {
        loops = parms.loops;
    }

    // The sequence takes the tween over: it no longer plays by itself.
    public void Append(Tweener tweener)
    {
        tweener.Kill();
        items.Add(tweener);
    }

    public void AppendCallback(TweenDelegate.TweenCallback callback) => items.Add(new Tweener(null, 0, new TweenParms(), callback));

    public void AppendInterval(float duration) => items.Add(new Tweener(null, duration, new TweenParms(), null));

    internal override bool Step(ref float dt)
    {
        // Time left over when an item ends goes on to the next.
        while (items[index].Step(ref dt))
        {
            if (++index < items.Count) continue;
            if (++loopsDone == loops) return true;
            Rewind();
        }
        return false;
    }

    internal override void Rewind()
    {
        index = 0;
        foreach (ABSTweenComponent item in items) item.Rewind();
    }
}
