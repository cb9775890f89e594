// Stand-in for HOTween's hidden HOTweenComponent: advances all tweens by game time.
using UnityEngine;

namespace Holoville.HOTween;

internal class HOTweenComponent : MonoBehaviour
{
    void Update() => HOTween.Advance(Time.deltaTime);
}
