// The host: plays the Unity player's part for Rescue Team. It makes the main camera and the GameObject that the first
// scene holds, with RescueTeamBootManager on it, runs the stand-in's player loop frame by frame, and passes input to it
// from standard input, a command a line:
//   frames N        runs N frames
//   click NAME      a left click at the screen point of the active object so named (or of the canvas element showing NAME,
//                   or of the overlay's GUI button so labelled); NAME#N: the Nth active object so named, in the order they
//                   were made (PlayerButton#2: the second player of the change-player list)
//   hover NAME      the mouse moved onto that point (no button pressed), as for click
//   where NAME      prints the screen point where click NAME would press (NAME at X Y), nothing pressed
//   drag NAME DX DY the left button pressed on the object as click finds it, moved by DX, DY screen points (y up) over a
//                   few frames, and released (drag ControlButton -60 0: the options' volume slider to the left)
//   key KEYCODE     a key pressed and released (UnityEngine.KeyCode names); KEY+KEY... holds the first ones the while (LeftControl+T)
//   add TYPE [FIELD=NAME]  puts the MonoBehaviour of the game's so named (Tweening.TweenEditor) on a new GameObject, as a scene
//                   holding it would, its public field FIELD (if given) set to the active object NAME (or its component of the field's type)
//   import          runs the animation importer (AnimatorImporter.importAnimation, the Unity Editor's menu item): the TexturePacker
//                   sources (*.json) under Assets/Resources/*/Animation become *MA.txt beside them, listed in Animation/meshAnimator.txt;
//                   after the boot (frames 200): composites are made with the game's registry (example/README.md shows a source and what it writes)
//   screen          prints the active windows (and context menus and info popups) and the names and texts of their visible children (not the
//                   pictures they show, but the controls made of them; a ticked box says so),
//                   then the panels on the canvas with the texts they show, then the debug overlays' labels and buttons,
//                   then the sounds playing or paused part-way (sound CLIP SECONDS s [playing]),
//                   then the screen's size and mode (full screen or windowed)
// It ends at the end of input, or when the game quits.
using System;
using System.Globalization;
using System.Reflection;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using ni.ui.controls;
using rescueteam;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam
{
    public static class Host
    {
        private const float FrameTime = 1f / 60f;

        public static void Main()
        {
            var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            // before the scene, as a 2D scene's camera stands: the windows that tween to z 0 stay in its view
            cameraObject.transform.position = new Vector3(0, 0, -10);
            new GameObject("Boot").AddComponent<RescueTeamBootManager>();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                string argument = words.Length > 1 ? words[1].Trim() : "";
                switch (words[0])
                {
                    case "frames":
                        frames(int.Parse(argument));
                        break;
                    case "click":
                        click(argument);
                        break;
                    case "hover":
                        hover(argument);
                        break;
                    case "where":
                        Vector3? point = pointOf(argument);
                        if (point != null)
                            Console.WriteLine(argument + " at " + Mathf.RoundToInt(point.Value.x) + " " + Mathf.RoundToInt(point.Value.y));
                        break;
                    case "drag":
                        string[] move = argument.Split(' ');
                        drag(string.Join(" ", move, 0, move.Length - 2), float.Parse(move[move.Length - 2], CultureInfo.InvariantCulture),
                            float.Parse(move[move.Length - 1], CultureInfo.InvariantCulture));
                        break;
                    case "key":
                        string[] keys = argument.Split('+');
                        for (int i = 0; i < keys.Length - 1; i++)
                            Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), keys[i], true));
                        press((KeyCode)Enum.Parse(typeof(KeyCode), keys[keys.Length - 1], true));
                        for (int i = keys.Length - 2; i >= 0; i--)
                            Input.Release((KeyCode)Enum.Parse(typeof(KeyCode), keys[i], true));
                        break;
                    case "screen":
                        screen();
                        break;
                    case "add":
                        add(argument);
                        break;
                    case "import":
                        AnimatorImporter.importAnimation(true);
                        break;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
            PlayerLoop.Quit();
        }

        private static void frames(int count)
        {
            for (int i = 0; i < count; i++)
                PlayerLoop.Frame(FrameTime);
        }

        private static void press(KeyCode key)
        {
            Input.Press(key);
            frames(1);
            Input.Release(key);
            frames(1);
        }

        private static void click(string name)
        {
            if (hover(name))
                press(KeyCode.Mouse0);
        }

        /// <summary>The mouse moved onto the named object (a frame passes); false if there is none.</summary>
        private static bool hover(string name)
        {
            Vector3? point = pointOf(name);
            if (point == null)
                return false;
            Input.SetMousePosition(point.Value);
            frames(1);
            return true;
        }

        private const int DragFrames = 10;

        private static void drag(string name, float dx, float dy)
        {
            if (!hover(name))
                return;
            Vector3 point = Input.mousePosition;
            Input.Press(KeyCode.Mouse0);
            frames(1);
            for (int i = 1; i <= DragFrames; i++)
            {
                Input.SetMousePosition(point + new Vector3(dx, dy, 0f) * i / DragFrames);
                frames(1);
            }
            Input.Release(KeyCode.Mouse0);
            frames(1);
        }

        /// <summary>The screen point where the named object (or canvas element, or GUI button) is clicked; none when nothing is so named.</summary>
        private static Vector3? pointOf(string name)
        {
            GameObject target = find(name) ?? shownOnCanvas(name);
            int button = PlayerLoop.guiButtons.FindIndex(b => b.text == name);
            if (target == null && button < 0)
            {
                Console.WriteLine("no active object named " + name);
                return null;
            }
            Vector3 point;
            if (target == null)
            {
                Vector2 center = PlayerLoop.guiButtons[button].position.center;
                point = new Vector3(center.x, Screen.height - center.y, 0f);
            }
            else if (onCanvas(target.transform))
            {
                RectTransform rect = (RectTransform)target.transform;
                point = rect.TransformPoint(rect.rect.center);
            }
            else
            {
                Collider collider = target.GetComponentInChildren<Collider>();
                point = Camera.main.WorldToScreenPoint(collider != null ? collider.bounds.center : target.transform.position);
            }
            return point;
        }

        /// <summary>The active object so named; NAME#N: the Nth of them, in the order they were made.</summary>
        private static GameObject find(string name)
        {
            int hash = name.LastIndexOf('#');
            if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out int nth))
                return GameObject.Find(name);
            foreach (Transform transform in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
                if (transform.name == name.Substring(0, hash) && --nth == 0)
                    return transform.gameObject;
            return null;
        }

        /// <summary>Whether the object is an element of a canvas (whose rectangles are in screen points).</summary>
        private static bool onCanvas(Transform transform)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() != null)
                    return true;
            return false;
        }

        /// <summary>The active canvas element that shows the text (canvas buttons are told apart by their labels).</summary>
        private static GameObject shownOnCanvas(string text)
        {
            foreach (Text label in UnityEngine.Object.FindObjectsOfType(typeof(Text)))
                if (label.text == text && onCanvas(label.transform))
                    return label.gameObject;
            return null;
        }

        private static void add(string argument)
        {
            string[] words = argument.Split(' ', 2);
            Type type = typeof(RescueTeamBootManager).Assembly.GetType(words[0]);
            if (type == null || !type.IsSubclassOf(typeof(MonoBehaviour)))
            {
                Console.WriteLine("no MonoBehaviour named " + words[0]);
                return;
            }
            Component behaviour = new GameObject(type.Name).AddComponent(type);
            if (words.Length > 1)
            {
                string[] link = words[1].Split('=', 2);
                FieldInfo field = type.GetField(link[0]);
                GameObject target = GameObject.Find(link[1]);
                field.SetValue(behaviour, field.FieldType == typeof(GameObject) ? target : target.GetComponent(field.FieldType));
            }
        }

        private static void screen()
        {
            foreach (BaseObject window in UnityEngine.Object.FindObjectsOfType(typeof(BaseObject)))
                if ((window is UIWindowBaseObject || window is ContextMenuControl || window is InfoPopupBase) && window.isActiveDeeply())
                {
                    Console.WriteLine("window " + window.GetType().Name);
                    children(window, "  ");
                }
            foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType(typeof(Canvas)))
                for (int i = 0; i < canvas.transform.childCount; i++)
                {
                    GameObject panel = canvas.transform.GetChild(i).gameObject;
                    if (!panel.activeInHierarchy)
                        continue;
                    Console.WriteLine("canvas " + panel.name);
                    foreach (Text text in panel.GetComponentsInChildren<Text>())
                        Console.WriteLine("  " + text.text);
                }
            foreach (string label in PlayerLoop.guiLabels)
                Console.WriteLine("label " + label);
            foreach ((Rect position, string text) in PlayerLoop.guiButtons)
                Console.WriteLine("button " + text);
            foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
                if (source.clip != null && (source.isPlaying || source.time > 0f))
                    Console.WriteLine("sound " + source.clip.name + " " + source.time.ToString("0.00", CultureInfo.InvariantCulture) + " s" + (source.isPlaying ? " playing" : ""));
            Console.WriteLine("screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : " windowed"));
        }

        private static void children(BaseObject parent, string indent)
        {
            foreach (BaseObject child in parent.getChildren())
            {
                if (!child.isActive() || (child is MeshAnimator && !(child is ButtonBaseControl)))
                    continue;
                string text = child is TextObjectTMP textObject ? textObject.getText() : child is NICheckboxMesh box && box.isChecked() ? "ticked" : null;
                Console.WriteLine(indent + child.name + (string.IsNullOrEmpty(text) ? "" : ": " + text));
                children(child, indent + "  ");
            }
        }
    }
}
