using Collections;
using UnityEngine;

namespace Tweening
{
    /// <summary>Tween setter: the tweened value becomes the Y of its transform's local scale.</summary>
    public class TransformSetScaleY : TweenSetter
    {
        public TransformSetScaleY()
        {
        }

        public TransformSetScaleY(Transform target)
        {
            SetTarget(target);
        }

        public override void ApplyTarget(object param)
        {
            var transform = (Transform)myTarget;
            var value = transform.localScale;
            value.y = (float)param;
            transform.localScale = value;
        }
    }
}
