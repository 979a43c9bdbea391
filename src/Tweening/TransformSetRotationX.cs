using Collections;
using UnityEngine;

namespace Tweening
{
    /// <summary>Tween setter: the tweened value becomes the X of its transform's rotation (Euler angle, degrees).</summary>
    public class TransformSetRotationX : TweenSetter
    {
        public TransformSetRotationX()
        {
        }

        public TransformSetRotationX(Transform target)
        {
            SetTarget(target);
        }

        public override void ApplyTarget(object param)
        {
            var transform = (Transform)myTarget;
            var value = transform.eulerAngles;
            value.x = (float)param;
            transform.eulerAngles = value;
        }
    }
}
