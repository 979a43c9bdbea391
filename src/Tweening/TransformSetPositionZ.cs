using Collections;
using UnityEngine;

namespace Tweening
{
    /// <summary>Tween setter: the tweened value becomes the Z of its transform's world position.</summary>
    public class TransformSetPositionZ : TweenSetter
    {
        public TransformSetPositionZ()
        {
        }

        public TransformSetPositionZ(Transform target)
        {
            SetTarget(target);
        }

        public override void ApplyTarget(object param)
        {
            var transform = (Transform)myTarget;
            var value = transform.position;
            value.z = (float)param;
            transform.position = value;
        }
    }
}
