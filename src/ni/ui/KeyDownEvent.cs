/*
 * Event fired with the Unity key code of a key pressed this frame.
 */
using UnityEngine;
using ni.events;

namespace ni.ui {
    public class KeyDownEvent : AbstractEvent {
        public readonly KeyCode myKeyCode;

        public KeyDownEvent(KeyCode keyCode) {
            myKeyCode = keyCode;
        }
    }
}
