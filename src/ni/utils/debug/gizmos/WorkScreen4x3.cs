using ni.camera;
using Tweening;
using UnityEngine;

namespace ni.utils.debug.gizmos
{
    /// <summary>
    ///     The level editor's frame of the 4:3 working screen: the part of the camera's view that every screen shows, drawn
    ///     as a gizmo.
    /// </summary>
    public class WorkScreen4x3 : MonoBehaviour
    {
        private void OnDrawGizmos()
        {
            float halfHeight = (CameraUtils.getMaxY() - CameraUtils.getMinY()) / 2f;
            float halfWidth = halfHeight * 4f / 3f;
            Vector3 center = GameContext.getCamera().transform.position;
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(center + new Vector3(-halfWidth, halfHeight), center + new Vector3(halfWidth, halfHeight));
            Gizmos.DrawLine(center + new Vector3(halfWidth, halfHeight), center + new Vector3(halfWidth, -halfHeight));
            Gizmos.DrawLine(center + new Vector3(halfWidth, -halfHeight), center + new Vector3(-halfWidth, -halfHeight));
            Gizmos.DrawLine(center + new Vector3(-halfWidth, -halfHeight), center + new Vector3(-halfWidth, halfHeight));
        }
    }
}
