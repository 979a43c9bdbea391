/*
 * Slides an object up to a local position from one screen height below it, through an eased
 * half-second tween registered with TweenManager.
 */
using Audio;
using ni.game.based;
using UnityEngine;

namespace Tweening
{
    /// <summary>Slides a UI object up into its place from a screen height below it.</summary>
    public static class MoveAnimator
    {
        private const float DURATION = 0.5f;

        public static ITweener moveTo(BaseObject baseObject, Vector3 localPosition, ActionCallback complete)
        {
            // orthographicSize is half the camera's view height, so with a size of 5 the object
            // starts 10 units lower.
            Vector3 start = localPosition + Vector3.down * (2f * GameContext.getCamera().orthographicSize);
            // The tween moves the object only from its first update, so it is put at the start
            // now.
            baseObject.transform.localPosition = start;
            // Runs on real time, so it keeps moving while the gameplay is paused.
            FloatTween tween = new FloatTween(DURATION, 0f, 1f, new InterpolateFunction(EaseExponential.Standard),
                value => baseObject.transform.localPosition = Vector3.Lerp(start, localPosition, (float) value), false);
            if (complete != null)
            {
                tween.SetCallback(() => complete());
            }
            return TweenManager.addTween(tween);
        }
    }
}
