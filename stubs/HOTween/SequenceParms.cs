// Stand-in for HOTween's SequenceParms: how many times a sequence plays (-1 = until killed).
namespace Holoville.HOTween;

public class SequenceParms
{
    internal int loops = 1;

    public SequenceParms Loops(int loops)
    {
        this.loops = loops;
        return this;
    }
}
