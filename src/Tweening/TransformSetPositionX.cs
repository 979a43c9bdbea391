using Collections;
using UnityEngine;

namespace Tweening
{
    /// <summary>Tween setter: the tweened value becomes the X of its transform's world position.</summary>
    public class TransformSetPositionX : TweenSetter
    {
        public TransformSetPositionX()
        {
        }

        public TransformSetPositionX(Transform target)
        {
            SetTarget(target);
        }

        public override void ApplyTarget(object param)
        {
            var transform = (Transform)myTarget;
            var value = transform.position;
            value.x = (float)param;
            transform.position = value;
        }
    }
}
