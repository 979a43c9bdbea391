// Stands in for Unity's UnityEngine.LineRenderer: a polyline's points and widths, held (nothing is drawn).
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] myPositions = new Vector3[2];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => myPositions.Length;
            set => Array.Resize(ref myPositions, value);
        }

        public void SetPosition(int index, Vector3 position) => myPositions[index] = position;

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < myPositions.Length; i++)
                myPositions[i] = positions[i];
        }
    }
}
