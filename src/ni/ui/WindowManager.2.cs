using System;
using ni.game.based;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    /// <summary>
    ///     The player's input as the windows see it: the buttons and keys held, the colliders under the
    ///     mouse; each frame it tells the game of the clicks (MouseClickEvent) and of the keys going down
    ///     and up (KeyDownEvent, KeyUpEvent), unless the keys are blocked (a tutorial's fog).
    /// </summary>
    public partial class WindowManager
    {
        private static readonly KeyCode[] ourKeys = (KeyCode[])Enum.GetValues(typeof(KeyCode));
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
            foreach (KeyCode key in ourKeys)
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
