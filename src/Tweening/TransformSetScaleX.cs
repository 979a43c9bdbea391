using Collections;
using UnityEngine;

namespace Tweening
{
    /// <summary>Tween setter: the tweened value becomes the X of its transform's local scale.</summary>
    public class TransformSetScaleX : TweenSetter
    {
        public TransformSetScaleX()
        {
        }

        public TransformSetScaleX(Transform target)
        {
            SetTarget(target);
        }

        public override void ApplyTarget(object param)
        {
            var transform = (Transform)myTarget;
            var value = transform.localScale;
            value.x = (float)param;
            transform.localScale = value;
        }
    }
}
