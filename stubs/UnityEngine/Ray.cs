// Stands in for Unity's UnityEngine.Ray: an origin and a normalized direction.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 myDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            myDirection = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get => myDirection; set => myDirection = value.normalized; }
    }
}
