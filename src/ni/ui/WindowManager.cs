using System;
using System.Collections.Generic;
using Audio;
using ni.events;
using ni.game.based;
using ni.game.tutorial;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    /// <summary>
    ///     The windows on the screen, in one WindowsLayer per WindowType (later types in front; a modal
    ///     layer's top window keeps the events from everything behind it). Opens windows from their files
    ///     under Data/Windows, as the class of the fabric registered for the path or the one asked for.
    /// </summary>
    public class WindowManager
    {
        private static readonly Str str_DataWindows_FogScreen = Str.create("Data/Windows/FogScreen");

        /// <summary>The z of the back layer; each next layer stands this much nearer the camera.</summary>
        private const float MAIN_LAYER_Z = 900f;
        private const float LAYER_Z_STEP = 100f;

        private readonly WindowsLayer[] myLayers;
        private readonly Dictionary<string, IBaseObjectFabric> myFabrics = new Dictionary<string, IBaseObjectFabric>();

        /// <summary>Set while an object is dragged: the colliders under it are not hovered meanwhile.</summary>
        public bool SuppressColliders { get; set; }

        public WindowManager()
        {
            WindowType[] types = (WindowType[])Enum.GetValues(typeof(WindowType));
            myLayers = new WindowsLayer[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                myLayers[i] = new WindowsLayer(this, MAIN_LAYER_Z - i * LAYER_Z_STEP, isModal(types[i]), types[i] <= WindowType.HUD);
            }
        }

        private static bool isModal(WindowType type)
        {
            return type == WindowType.Popup || type == WindowType.System || type == WindowType.SystemTop;
        }

        public WindowsLayer getLayer(WindowType type)
        {
            return myLayers[(int)type];
        }

        /// <summary>Windows opened from this path are made by the fabric (the game's own window classes).</summary>
        public void registerWindowFabric(Str path, IBaseObjectFabric fabric)
        {
            myFabrics[path.String] = fabric;
        }

        /// <summary>
        ///     Opens the window file at the path as a T on the layer of the type: read from the file,
        ///     played in with the tween the builder makes (if any), and shown unless asked not to be (the caller
        ///     then shows or hides it itself).
        /// </summary>
        public T openWindow<T>(Str path, WindowType type, Func<BaseObject, ITweener> tweenBuilder = null, bool show = true)
            where T : UIWindowBaseObject
        {
            IBaseObjectFabric fabric;
            myFabrics.TryGetValue(path.String, out fabric);
            T window = (T)addWindowAsComponent(path, typeof(T));
            window.setWindowType(type);
            if (fabric == null || fabric.needLoadFromFile())
            {
                window.loadFromFile(path);
            }
            else
            {
                window.explicitOnCreated();
            }
            if (tweenBuilder != null)
            {
                TweenManager.addTween(tweenBuilder(window));
            }
            if (show)
            {
                window.showNow();
            }
            return window;
        }

        /// <summary>Opens the window over a fog screen of its own, which goes when the window hides or is destroyed.</summary>
        public T openWindowWithFog<T>(Str path, WindowType type, Func<BaseObject, ITweener> tweenBuilder = null)
            where T : UIWindowBaseObject
        {
            BaseObject fogScreen = createFogScreen(type);
            T window = openWindow<T>(path, type, tweenBuilder);
            removeFogWithWindow(fogScreen, window);
            return window;
        }

        /// <summary>
        ///     Shows the window (hidden until now) over a fog screen: the fog is put on the window's layer, then show puts
        ///     the window there.
        /// </summary>
        public void openWithFog(UIWindowBaseObject window, ActionCallback show)
        {
            BaseObject fogScreen = createFogScreen(window.getWindowType());
            window.setActive(true);
            show();
            removeFogWithWindow(fogScreen, window);
        }

        private static void removeFogWithWindow(BaseObject fogScreen, UIWindowBaseObject window)
        {
            window.addOnBeforeHideDelegate(() => fogScreen.destroy());
            window.addDestroyHandler(() => fogScreen.destroy());
        }

        /// <summary>
        ///     Opens the window with the screen shaded: the level manager's shading tween runs first, then the
        ///     window opens and, when asked, the screen is unshaded.
        /// </summary>
        public void openWindowWithShadingTween<T>(Str path, WindowType type, bool unshade) where T : UIWindowBaseObject
        {
            GameContext.levelManager.createShadingTween(() =>
            {
                openWindow<T>(path, type);
                if (unshade)
                {
                    GameContext.levelManager.createUnshadingTween(0.5f);
                }
            });
        }

        /// <summary>A fog screen (Data/Windows/FogScreen) shown on the layer of the type, over the windows there.</summary>
        public BaseObject createFogScreen(WindowType type)
        {
            return openWindow<FogScreen>(str_DataWindows_FogScreen, type);
        }

        /// <summary>A control of type T named so, not on any layer; the caller reads it from its file and places it.</summary>
        public T createAsControl<T>(string name) where T : UIWindowBaseObject
        {
            T control = BaseObject.createObject<T>(null, false);
            control.name = name;
            return control;
        }

        /// <summary>A window made in code (no file), shown on the layer of the type; its onCreated is left for the caller.</summary>
        public T createWindow<T>(WindowType type) where T : UIWindowBaseObject
        {
            T window = BaseObject.createObject<T>(null, false);
            window.setWindowType(type);
            window.showNow();
            return window;
        }

        /// <summary>A new window object for the path: made by the fabric registered for it, else of the type; not yet read.</summary>
        public UIWindowBaseObject addWindowAsComponent(Str path, Type type)
        {
            IBaseObjectFabric fabric;
            if (myFabrics.TryGetValue(path.String, out fabric))
            {
                return (UIWindowBaseObject)fabric.createInstance();
            }
            return BaseObject.createObject<UIWindowBaseObject>(type, false);
        }

        public void addWindow(BaseObject window, WindowType type)
        {
            getLayer(type).addWindow(window);
            GameContext.eventRouter.fireEvent(new WindowAddedEvent(window));
        }

        public void removeWindow(BaseObject window)
        {
            for (int i = 0; i < myLayers.Length; i++)
            {
                myLayers[i].removeWindow(window);
            }
            window._setWindowLayer(null);
        }

        /// <summary>A window left its layer: the window now on top is told, and UIWindowClosedEvent fired.</summary>
        public void afterRemoveWindow()
        {
            UIWindowBaseObject top = getWindowOnTop() as UIWindowBaseObject;
            if (top != null)
            {
                top.onWindowOnTopEvent();
            }
            GameContext.eventRouter.fireEvent(new UIWindowClosedEvent());
        }

        /// <summary>The front window that is shown, of all layers.</summary>
        public BaseObject getWindowOnTop()
        {
            for (int i = myLayers.Length - 1; i >= 0; i--)
            {
                BaseObject window = myLayers[i].getWindowOnTop();
                if (window != null)
                {
                    return window;
                }
            }
            return null;
        }

        /// <summary>Destroys the windows of every layer.</summary>
        public void removeAllWindows()
        {
            for (int i = 0; i < myLayers.Length; i++)
            {
                myLayers[i].removeAllWindows();
            }
        }

        /// <summary>
        ///     Whether the object may take the player's input: no shown window of a modal layer in front of its
        ///     window's layer (unless the object is pumped through that window), and its layer lets its window have it.
        /// </summary>
        public bool isWindowAccessibleForEvents(BaseObject obj)
        {
            BaseObject window = obj.getParentWindow();
            WindowsLayer windowLayer = window != null ? window.getWindowLayer() : null;
            for (int i = myLayers.Length - 1; i >= 0; i--)
            {
                if (myLayers[i] == windowLayer)
                {
                    return windowLayer.isWindowAccessibleForEvents(window);
                }
                BaseObject top = myLayers[i].isModal() ? myLayers[i].getWindowOnTop() : null;
                if (top != null)
                {
                    UIWindowBaseObject topWindow = top as UIWindowBaseObject;
                    if (topWindow == null || !topWindow.isInDispatcherPump(obj))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>Whether a mouse button went down this frame.</summary>
        public bool isAnyClicked()
        {
            return Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2);
        }

        private static readonly KeyCode[] myKeys = (KeyCode[])Enum.GetValues(typeof(KeyCode));
        private readonly RaycastHit[] myHits = new RaycastHit[64];
        private bool myIsKeyPressedBlocked;

        /// <summary>
        ///     Set up while the game loads: window events go to the layers, front to back; the keys wait
        ///     (tell nothing) until the loading is done and the window manager initialized.
        /// </summary>
        public void _sys_setup()
        {
            WindowEvent.listen(dispatchEvent);
            blockKeyPressed(true);
        }

        /// <summary>The game has loaded: the player's keys reach it.</summary>
        public void initialize()
        {
            blockKeyPressed(false);
        }

        /// <summary>The front layer whose window holds the event's target runs it; a modal layer with a window shown keeps it from those behind.</summary>
        private void dispatchEvent(WindowEvent windowEvent)
        {
            for (int i = myLayers.Length - 1; i >= 0; i--)
            {
                if (myLayers[i].dispatchEvent(windowEvent))
                {
                    return;
                }
            }
        }

        /// <summary>The frame's input, after the scene objects took the mouse (FrameUpdater).</summary>
        public void update()
        {
            for (int button = 0; button < 2; button++)
            {
                if (Input.GetMouseButtonDown(button))
                {
                    GameContext.eventRouter.fireEvent(new MouseClickEvent(button == 0));
                }
            }
            if (myIsKeyPressedBlocked)
            {
                return;
            }
            foreach (KeyCode key in myKeys)
            {
                if (key == KeyCode.None || key >= KeyCode.Mouse0)
                {
                    continue;
                }
                if (Input.GetKeyDown(key))
                {
                    GameContext.eventRouter.fireEvent(new KeyDownEvent(key));
                }
                if (Input.GetKeyUp(key))
                {
                    GameContext.eventRouter.fireEvent(new KeyUpEvent(key));
                }
            }
        }

        public static Vector3 getMousePoint()
        {
            return Input.mousePosition;
        }

        public bool isLBPressed()
        {
            return Input.GetMouseButton(0);
        }

        public bool isRBPressed()
        {
            return Input.GetMouseButton(1);
        }

        /// <summary>While blocked, the keys tell nothing and read as not pressed.</summary>
        public void blockKeyPressed(bool isBlocked)
        {
            myIsKeyPressedBlocked = isBlocked;
        }

        public bool isKeyPressed(KeyCode key)
        {
            return !myIsKeyPressedBlocked && Input.GetKey(key);
        }

        public bool isAnyShiftPressed()
        {
            return isKeyPressed(KeyCode.LeftShift) || isKeyPressed(KeyCode.RightShift);
        }

        public bool isAnyControlPressed()
        {
            return isKeyPressed(KeyCode.LeftControl) || isKeyPressed(KeyCode.RightControl);
        }

        public bool isAnyAltPressed()
        {
            return isKeyPressed(KeyCode.LeftAlt) || isKeyPressed(KeyCode.RightAlt);
        }

        /// <summary>Whether the mouse is over an object of a window, which keeps it from the level.</summary>
        public bool isMouseLockedByUI()
        {
            BaseObject hovered = BaseObject.getHoveredObject();
            return hovered != null && hovered.getParentWindow() != null;
        }

        /// <summary>The nearest collider hit under the mouse now (no collider when nothing is).</summary>
        public RaycastHit getTopCollision()
        {
            RaycastHit top = default(RaycastHit);
            int count = raycast();
            for (int i = 0; i < count; i++)
            {
                if (top.collider == null || myHits[i].distance < top.distance)
                {
                    top = myHits[i];
                }
            }
            return top;
        }

        public bool isRaycastHitsEmpty()
        {
            return raycast() == 0;
        }

        /// <summary>The object that took the collider as its hover collider, if any.</summary>
        public BaseObject getRegisteredCollider(Collider collider)
        {
            return BaseObject.getHoverColliderObject(collider);
        }

        private int raycast()
        {
            return GameContext.hasCamera() ? Physics.RaycastNonAlloc(GameContext.getCamera().ScreenPointToRay(getMousePoint()), myHits) : 0;
        }
    }
}
