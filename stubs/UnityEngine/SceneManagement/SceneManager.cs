// Stands in for Unity's UnityEngine.SceneManagement.SceneManager: the loaded scenes; the player starts in one scene, "Main".
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<string> myNames = new List<string> { null, "Main" };
        private static readonly List<int> myLoaded = new List<int> { 1 };
        private static int myActive = 1;

        internal static string nameOf(int handle) => myNames[handle];
        internal static bool isLoaded(int handle) => myLoaded.Contains(handle);

        public static int sceneCount => myLoaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(myLoaded[index]);
        public static Scene GetActiveScene() => new Scene(myActive);

        public static Scene GetSceneByName(string name)
        {
            foreach (int handle in myLoaded)
                if (myNames[handle] == name)
                    return new Scene(handle);
            return default;
        }

        public static Scene CreateScene(string sceneName)
        {
            myNames.Add(sceneName);
            myLoaded.Add(myNames.Count - 1);
            return new Scene(myNames.Count - 1);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            myActive = scene.handle;
            return true;
        }

        /// <summary>Moves a root GameObject (with its children) into the scene.</summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent == null)
                go.myScene = scene;
        }

        /// <summary>Scenes come only from CreateScene here: the build holds no scene files to load.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }

        /// <summary>Destroys the scene's root objects at the end of the frame; the last loaded scene cannot be unloaded.</summary>
        public static void UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded)
                return;
            if (myLoaded.Count == 1)
            {
                Debug.LogError("Unloading the last loaded scene " + scene.name + " is not supported.");
                return;
            }
            foreach (GameObject go in GameObject.myAll)
                if (!go.myDestroyed && go.transform.parent == null && go.myScene == scene)
                    Object.Destroy(go);
            myLoaded.Remove(scene.handle);
            if (myActive == scene.handle)
                myActive = myLoaded[0];
        }
    }
}
