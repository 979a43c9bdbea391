// Stands in for the Unity player's own loop: the host calls Frame once per frame (and Quit as the window closes).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<(Object obj, float time)> myDestroys = new List<(Object, float)>();

        internal static void destroyLater(Object obj, float delay) => myDestroys.Add((obj, Time.time + delay));

        /// <summary>One frame: time advances (the sounds playing too), Start for new behaviours, Update, LateUpdate, OnGUI, then the destroys due and the end of the frame's input.</summary>
        public static void Frame(float deltaTime)
        {
            Time.advance(deltaTime);
            AudioSource.advance(deltaTime);
            MonoBehaviour[] all = MonoBehaviour.myAll.ToArray();
            foreach (MonoBehaviour mb in all)
                if (!mb.myStarted && mb.myAwoken && !mb.myDestroyed && mb.isActiveAndEnabled)
                {
                    mb.myStarted = true;
                    mb.send("Start");
                }
            send(all, "Update");
            send(all, "LateUpdate");
            guiLabels.Clear();
            guiButtons.Clear();
            send(all, "OnGUI", GUILayout.begin);
            for (int i = 0; i < myDestroys.Count; i++)
                if (myDestroys[i].time <= Time.time)
                {
                    Object obj = myDestroys[i].obj;
                    myDestroys.RemoveAt(i--);
                    Object.DestroyImmediate(obj);
                }
            MonoBehaviour.myAll.RemoveAll(mb => mb.myDestroyed);
            GameObject.myAll.RemoveAll(go => go.myDestroyed);
            Input.endFrame();
        }

        /// <summary>Sends the message to each started behaviour, after the given preparation for it (if any).</summary>
        private static void send(MonoBehaviour[] all, string message, System.Action prepare = null)
        {
            foreach (MonoBehaviour mb in all)
                if (mb.myStarted && !mb.myDestroyed && mb.isActiveAndEnabled)
                {
                    prepare?.Invoke();
                    mb.send(message);
                }
        }

        /// <summary>The texts the GUI labels of the last frame's OnGUI showed (debug overlays), in order.</summary>
        public static readonly List<string> guiLabels = new List<string>();

        /// <summary>The GUI buttons of the last frame's OnGUI: their rectangles (GUI space: from the top left, y down) and texts.</summary>
        public static readonly List<(Rect position, string text)> guiButtons = new List<(Rect, string)>();

        /// <summary>The player closes: OnApplicationQuit, then every object goes with its OnDisable/OnDestroy.</summary>
        public static void Quit()
        {
            send(MonoBehaviour.myAll.ToArray(), "OnApplicationQuit");
            foreach (GameObject go in GameObject.myAll.ToArray())
                if (go.transform.parent == null)
                    Object.DestroyImmediate(go);
        }
    }
}
