// Stand-in for HOTween's ABSTweenComponent: the base of Tweener and Sequence.
namespace Holoville.HOTween;

public abstract class ABSTweenComponent
{
    public void Play() => HOTween.Add(this);

    public void Kill() => HOTween.Remove(this);

    // Advances by dt, leaving in dt the time not used; true once finished.
    internal abstract bool Step(ref float dt);

    // Back to the start; start values are read again at the next step.
    internal abstract void Rewind();
}
