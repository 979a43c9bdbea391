using Collections;
using UnityEngine;

namespace Tweening
{
    /// <summary>Tween setter: the tweened value becomes the Y of its transform's rotation (Euler angle, degrees).</summary>
    public class TransformSetRotationY : TweenSetter
    {
        public TransformSetRotationY()
        {
        }

        public TransformSetRotationY(Transform target)
        {
            SetTarget(target);
        }

        public override void ApplyTarget(object param)
        {
            var transform = (Transform)myTarget;
            var value = transform.eulerAngles;
            value.y = (float)param;
            transform.eulerAngles = value;
        }
    }
}
