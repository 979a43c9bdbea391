using Collections;
using UnityEngine;

namespace Tweening
{
    /// <summary>Tween setter: the tweened value becomes the Z of its transform's rotation (Euler angle, degrees).</summary>
    public class TransformSetRotationZ : TweenSetter
    {
        public TransformSetRotationZ()
        {
        }

        public TransformSetRotationZ(Transform target)
        {
            SetTarget(target);
        }

        public override void ApplyTarget(object param)
        {
            var transform = (Transform)myTarget;
            var value = transform.eulerAngles;
            value.z = (float)param;
            transform.eulerAngles = value;
        }
    }
}
