using Collections;
using UnityEngine;

namespace Tweening
{
    /// <summary>Tween setter: the tweened value becomes the Z of its transform's local scale.</summary>
    public class TransformSetScaleZ : TweenSetter
    {
        public TransformSetScaleZ()
        {
        }

        public TransformSetScaleZ(Transform target)
        {
            SetTarget(target);
        }

        public override void ApplyTarget(object param)
        {
            var transform = (Transform)myTarget;
            var value = transform.localScale;
            value.z = (float)param;
            transform.localScale = value;
        }
    }
}
