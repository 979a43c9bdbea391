/*
 * Event for a mouse button pressed this frame; true marks the left button, false the right.
 */
using UnityEngine;
using ni.events;

namespace ni.ui {
    public class MouseClickEvent : AbstractEvent {
        public readonly bool isLeftButtonClick;

        public MouseClickEvent(bool isLeftBtnClick) {
            isLeftButtonClick = isLeftBtnClick;
        }
    }
}
