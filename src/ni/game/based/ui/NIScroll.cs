using Audio;
using ni.serialization;
using UnityEngine;

namespace ni.game.based.ui
{
    /// <summary>
    ///     A vertical scroll bar: its "Thumb" button, dragged along the track (myLength long, downwards),
    ///     or the mouse wheel when enabled, sets the percentage (0 at the top, 1 at the bottom).
    /// </summary>
    public class NIScroll : BaseObject
    {
        /// <summary>The part of the track one notch of the wheel moves.</summary>
        private const float WHEEL_STEP = 0.1f;

        private float myLength = 1f;
        private float myPercentage;
        private bool myIsWheelEnabled;
        private NIButton myThumb;
        private ActionCallback myChangeScrollDelegate;

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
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
            myThumb = getChildByName<NIButton>("Thumb");
            if (myThumb != null)
            {
                myThumb.enableDD(true);
                myThumb.setDDListeners(null, delta => scrollTo(myPercentage - delta.y / myLength), null);
            }
            registerForUpdates();
        }

        public float getPercentage()
        {
            return myPercentage;
        }

        /// <summary>Puts the thumb at the percentage (kept within 0..1), telling nobody.</summary>
        public void setPercentage(float percentage)
        {
            myPercentage = Mathf.Clamp01(percentage);
            if (myThumb != null)
            {
                myThumb.transform.localPosition = new Vector3(0f, -myPercentage * myLength, myThumb.transform.localPosition.z);
            }
        }

        public void setWheelEnabled(bool isEnabled)
        {
            myIsWheelEnabled = isEnabled;
        }

        public bool getWheelEnabled()
        {
            return myIsWheelEnabled;
        }

        public void setChangeScrollDelegate(ActionCallback onChangeScroll)
        {
            myChangeScrollDelegate = onChangeScroll;
        }

        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (myIsWheelEnabled && wheel != 0f)
            {
                scrollTo(myPercentage - wheel * WHEEL_STEP);
            }
        }

        private void scrollTo(float percentage)
        {
            setPercentage(percentage);
            if (myChangeScrollDelegate != null)
            {
                myChangeScrollDelegate();
            }
        }
    }
}
