using Collections;
using UnityEngine;

namespace Tweening
{
    /// <summary>Tween setter: the tweened value becomes the Y of its transform's world position.</summary>
    public class TransformSetPositionY : TweenSetter
    {
        public TransformSetPositionY()
        {
        }

        public TransformSetPositionY(Transform target)
        {
            SetTarget(target);
        }

        public override void ApplyTarget(object param)
        {
            var transform = (Transform)myTarget;
            var value = transform.position;
            value.y = (float)param;
            transform.position = value;
        }
    }
}
