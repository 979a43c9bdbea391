using UnityEngine;

namespace ni.game.based.ui
{
    /// <summary>
    ///     A window onto a grid of items that may be taller than it:
    ///     the content slides up as its position goes from 0 (top) to 1 (bottom), set in code, by the mouse wheel
    ///     when enabled, or by a scroll bar among its children; the items outside the window hide.
    /// </summary>
    public class NISlideAreaNew : BaseObject
    {
        private NIGridLayout myContent;
        private NIScroll myScroll;
        private float myContentPosition;
        private float myWheelStep = 0.1f;
        private bool myIsWheelEnabled;

        protected override void onCreated()
        {
            base.onCreated();
            forEachChildren<NIScroll>(scroll =>
            {
                myScroll = scroll;
                scroll.setChangeScrollDelegate(() => setContentPosition(scroll.getPercentage()));
                return false;
            }, true);
            registerForUpdates();
        }

        public IGridLayout getContentContainer()
        {
            if (myContent == null)
            {
                resetContent();
            }
            return myContent;
        }

        /// <summary>Drops the items: the grid, empty, at the top (callers that hold the grid go on filling it).</summary>
        public void resetContent()
        {
            if (myContent != null)
            {
                myContent.setup(0, null);
            }
            else
            {
                myContent = createObject<NIGridLayout>();
                myContent.name = "Content";
                addChild(myContent, Vector3.zero, false);
            }
            setContentPosition(0f);
        }

        /// <summary>Slides the content to the position (0 shows its top, 1 its bottom).</summary>
        public void setContentPosition(float position)
        {
            myContentPosition = Mathf.Clamp01(position);
            if (myScroll != null)
            {
                myScroll.setPercentage(myContentPosition);
            }
            if (myContent == null)
            {
                return;
            }
            float slide = myContentPosition * Mathf.Max(0f, myContent.getWindowHeight() - getWindowHeight());
            myContent.transform.localPosition = new Vector3(getWindowX(), slide - getWindowY(), myContent.transform.localPosition.z);
            if (getWindowHeight() > 0f)
            {
                myContent.setVisibleBand(-slide, -slide - getWindowHeight());
            }
        }

        /// <summary>The content slides again to its position (once its items change).</summary>
        public override void layout()
        {
            base.layout();
            setContentPosition(myContentPosition);
        }

        public void setWheelEnabled(bool isEnabled)
        {
            myIsWheelEnabled = isEnabled;
        }

        /// <summary>How far one notch of the wheel slides the content, as a part of the whole.</summary>
        public void setWheelStep(float step)
        {
            myWheelStep = step;
        }

        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (myIsWheelEnabled && wheel != 0f && isActiveDeeply())
            {
                setContentPosition(myContentPosition - wheel * myWheelStep);
            }
        }
    }
}
