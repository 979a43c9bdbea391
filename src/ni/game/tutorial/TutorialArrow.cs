/*
 * Tutorial arrow mesh at 0.6 scale; setup makes it move along its own right axis out to the given
 * distance and back, each half taking one second with cubic ease-out.
 */
using ni.events;
using ni.game.based;
using ni.ui;
using Tweening;
using Collections;
using UnityEngine;

namespace ni.game.tutorial
{
    public class TutorialArrow : MeshAnimatorObject
    {
        protected override void onCreated()
        {
            base.onCreated();
            setMesh(GameSettings.TutorialArrowResourceName);
            transform.localScale = new Vector3(0.6f, 0.6f, 1);
        }

        public void setup(float distance)
        {
            // The start is taken once, so each tween step sets the position from it, overriding
            // any move made after setup.
            Vector3 _startPos = transform.position;
            ITweener _tween1 = new TweenGroup(
                new ITweener[]
                {
                    new FloatTween(1f, 0, distance, EaseFunctions.easeOutCubic, delegate(object value)
                    {
                        float _value = (float)value;
                        transform.position = _startPos + transform.right * _value;
                    }, false),
                    new FloatTween(1f, distance, 0, EaseFunctions.easeOutCubic, delegate(object value)
                    {
                        float _value = (float)value;
                        transform.position = _startPos + transform.right * _value;
                    }, false)
                }, false
            ).Play(true);

            ITweener _tween = TweenManager.addTween(_tween1);
            // The arrow tween is destroyed together with the arrow.
            addDestroyHandler(new HookHandler(() => _tween.destroy(false)));
        }
    }
}
