using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Animations
{
    public enum DoTweenAction
    {
        Play = 0, // plays the animation forwards.
        PlayBackwards = 1, // plays the animation backwards.
        Restart = 2, // restarts the animation from start to end.
        Rewind = 3 // rewinds the animation after current direction.
    }
} // namespace TerraScape.Animations
