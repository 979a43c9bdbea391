/*
 * Converts mouse-driven drag calls into start, move and stop notifications for whatever owns the
 * helper. The first drag() call after a stop only records the offset between the dragged position
 * and the mouse in world space and fires the start delegate; later calls report a movement vector
 * through the drag delegate. stopDrag ends the sequence, so the next drag() starts a new one.
 */
using Audio;
using Tweening;
using UnityEngine;

namespace ni.ui.dragdrop
{
    public class DragDropHelper
    {
        private bool myDrag;
        Vector3 mouseShift = new Vector3();

        public delegate void DragDelegate(Vector3 delta);

        public ActionCallback myStartDragDelegate;
        public DragDelegate myDragDelegate;
        public ActionCallback myStopDragDelegate;

        private bool myEnabled;

        public bool Enabled {
            get {
                return myEnabled;
            }
            set {
                myEnabled = value;
            }
        }

        /// <summary>
        /// Collider suppression is lifted before the Enabled check, so it is released even when the
        /// helper is disabled.
        /// </summary>
        public void stopDrag() {
            GameContext.windowManager.SuppressColliders = false;
            if (!Enabled)
            {
                return;
            }
            myDrag = false;
            if( myStopDragDelegate != null ) myStopDragDelegate();
        }

        public bool drag(Vector3 startPosition, Vector3 delta, Vector3 mouse)
        {
            if (!Enabled)
            {
                return false;
            }
            Vector3 pos = GameContext.getCamera().ScreenToWorldPoint(mouse);
            if (!myDrag)
            {
                myDrag = true;
                mouseShift = startPosition-pos;
                if( myStartDragDelegate != null ) 
                {
                    // Colliders are suppressed only when a start delegate exists, and stopDrag
                    // releases them.
                    GameContext.windowManager.SuppressColliders = true;
                    myStartDragDelegate();
                }
                return false;
                
            }

            if (myDragDelegate != null)
            {
                Vector3 v1 = startPosition;
                // With startPosition at (5,0,0) and a first mouse point of (3,0,0), mouseShift is
                // (2,0,0); a later mouse point of (4,0,0) gives 4+2-5 = (1,0,0).
                Vector3 v2 = pos+mouseShift-v1;
                myDragDelegate(v2);
            }

            return true;
        }
    }
}
