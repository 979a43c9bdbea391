// Stands in for Unity's UnityEngine.SceneManagement.Scene: a handle to a loaded scene.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Unity's Scene also has path, buildIndex, IsValid and GetRootGameObjects; this one does not.
    /// </summary>
    public struct Scene
    {
        internal int handle;

        internal Scene(int handle) { this.handle = handle; }

        public string name => SceneManager.nameOf(handle);
        public bool isLoaded => SceneManager.isLoaded(handle);

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }
}
