/*
 * Holds one target position, set back to the zero vector on Reset.
 */
using App;
using EditorEvents;
using UnityEngine;

namespace Editor
{
    public class TargetComponent : ComponentKey
    {
        public Vector3 myTarget;

        public static int index = ComponentMetaRegistry.Register(typeof(TargetComponent)).GetIndex();

        public override void Reset()
        {
            myTarget = Vector3.zero;
        }
    }
}
