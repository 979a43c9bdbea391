/*
 * Lists the UI window events: clicks, toggles, mouse, wheel, drag phases and raycast enter and
 * leave.
 */
using Hooks;
using ni.events;
using UnityEngine;

namespace ni.ui
{
public enum WindowEventType
{
BTN_CLICK,
CHECKBOX_TOGGLE,
MOUSE_UP,
MOUSE_DOWN,
MOUSE_HOVER,
MOUSE_ENTER,
MOUSE_LEAVE,
MOUSE_WHEEL,
DRAG_START,
DRAG,
DRAG_STOP,
RAYCAST_ENTER,
RAYCAST_LEAVE
}
}
