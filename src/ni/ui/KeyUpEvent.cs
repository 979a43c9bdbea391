/*
 * Event fired with the Unity key code of a released key.
 */
using UnityEngine;
using ni.events;

namespace ni.ui {
    public class KeyUpEvent : AbstractEvent {
        public KeyCode myKeyCode;

        public KeyUpEvent(KeyCode keyCode) {
            myKeyCode = keyCode;
        }
    }
}
