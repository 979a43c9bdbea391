using UnityEngine;

namespace ni.game.based.ui
{
    /// <summary>
    ///     A progress bar drawn by an animator object: the value's place between the minimum and the maximum
    ///     picks the frame of the current sequence (the first frame at the minimum, the last at the maximum).
    /// </summary>
    public class NIProgressbarMesh : MeshAnimatorObject
    {
        private float myMinValue;
        private float myMaxValue = 1f;
        private float myValue;

        public float getMaxValue()
        {
            return myMaxValue;
        }

        public void setMaxValue(float maxValue)
        {
            myMaxValue = maxValue;
        }

        public void setMinValue(float minValue)
        {
            myMinValue = minValue;
        }

        /// <summary>Sets the value, kept within the range; the frame is shown anew when it changes, or always when forced.</summary>
        public void setValue(float value, bool force = false)
        {
            value = Mathf.Clamp(value, myMinValue, myMaxValue);
            if (value == myValue && !force || myMeshAnimator == null)
            {
                myValue = value;
                return;
            }
            myValue = value;
            float part = myMaxValue > myMinValue ? (value - myMinValue) / (myMaxValue - myMinValue) : 0f;
            setFrame(Mathf.RoundToInt(part * (myMeshAnimator.SequenceFrameCount - 1)));
        }
    }
}
