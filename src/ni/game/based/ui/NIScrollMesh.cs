/*
 * Drags on the child control button move the percentage, and that position is written back to the
 * button. Unserializing reads myLength before onCreated runs, which finds the button and wires its
 * drag listeners. Each drag step adds its horizontal delta, taken as a part of myLength, through
 * setPercentage. The completed delegate is called only when a drag ends, not on each step and not
 * on calls to setPercentage.
 */
using Audio;
using ni.serialization;
using UnityEngine;

namespace ni.game.based.ui
{
    /// <summary>
    ///     A horizontal track drawn by an animator object: its "ControlButton", dragged along it (myLength
    ///     long, rightwards), sets the percentage; the completed delegate hears of a drag once it ends.
    /// </summary>
    public class NIScrollMesh : MeshAnimatorObject
    {
        private float myLength = 1f;
        private float myPercentage;
        private NIButtonMesh myControlButton;
        private ActionCallback myChangeCompletedScrollDelegate;

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // Passing false holds back onCreated until myLength has been read, so the drag handler
            // divides by the serialized length.
            base._unSerializeImpl(serializer, false);
            myLength = serializer.getFloat("myLength", myLength);
            if (callOnCreate)
            {
                onCreated();
            }
        }

        protected override void onCreated()
        {
            base.onCreated();
            myControlButton = getChildByName<NIButtonMesh>("ControlButton");
            if (myControlButton != null)
            {
                myControlButton.enableDD(true);
                // With a length of 200, a 50-unit drag to the right adds 0.25, and setPercentage
                // keeps the result within 0..1.
                myControlButton.setDDListeners(null, delta => setPercentage(myPercentage + delta.x / myLength), delegate
                {
                    if (myChangeCompletedScrollDelegate != null)
                    {
                        myChangeCompletedScrollDelegate();
                    }
                });
            }
        }

        public float getPercentage()
        {
            return myPercentage;
        }

        /// <summary>Puts the control button at the percentage (kept within 0..1).</summary>
        public void setPercentage(float percentage)
        {
            myPercentage = Mathf.Clamp01(percentage);
            if (myControlButton != null)
            {
                myControlButton.transform.localPosition = new Vector3(myPercentage * myLength, 0f, myControlButton.transform.localPosition.z);
                // The same position is written to the button's TransformDataComponent as well, so
                // both hold the new place.
                myControlButton.TransformDataComponent.SetPosition(myControlButton.transform.localPosition);
            }
        }

        public void showControlButton(bool isShown)
        {
            if (myControlButton != null)
            {
                myControlButton.setActive(isShown);
            }
        }

        public bool isDragged()
        {
            // This is true only while the drag system's DraggedObject is this control button.
            return myControlButton != null && DraggedObject == myControlButton;
        }

        public void setChangeCompletedScrollDelegate(ActionCallback onChangeCompleted)
        {
            myChangeCompletedScrollDelegate = onChangeCompleted;
        }
    }
}
