using System.Globalization;
using ni.game.based.text;
using ni.serialization;

namespace ni.game.based.ui
{
    /// <summary>
    ///     A number in a range that its up and down buttons change by a step ("UpButton", "DownButton",
    ///     the value shown by "Text"); a change made there is told to its delegates.
    /// </summary>
    public class NISpinControl : BaseObject
    {
        public delegate void OnValueChangeDelegate(float value);

        /// <summary>Hears a new value and gives back the value to keep.</summary>
        public delegate float OnValueUpdateDelegate(float value);

        private float myValue;
        private float myMinValue = float.MinValue;
        private float myMaxValue = float.MaxValue;
        private float myStep = 1f;
        private OnValueChangeDelegate myOnValueChangeDelegate;
        private OnValueUpdateDelegate myOnValueUpdateDelegate;
        private NIButton myUpButton;
        private NIButton myDownButton;

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            myMinValue = serializer.getFloat("myMinValue", myMinValue);
            myMaxValue = serializer.getFloat("myMaxValue", myMaxValue);
            myStep = serializer.getFloat("myStep", myStep);
            myValue = serializer.getFloat("myValue", myValue);
            if (callOnCreate)
            {
                onCreated();
            }
        }

        protected override void onCreated()
        {
            base.onCreated();
            myUpButton = getChildByName<NIButton>("UpButton");
            myDownButton = getChildByName<NIButton>("DownButton");
            if (myUpButton != null)
            {
                myUpButton.addListener(button => incValue());
            }
            if (myDownButton != null)
            {
                myDownButton.addListener(button => decValue());
            }
            setValue(myValue);
        }

        public float getValue()
        {
            return myValue;
        }

        /// <summary>Sets the value, kept within the range; the delegates hear of it when notify is set.</summary>
        public void setValue(float value, bool notify = false)
        {
            myValue = clamp(value);
            if (notify && myOnValueUpdateDelegate != null)
            {
                myValue = clamp(myOnValueUpdateDelegate(myValue));
            }
            TextObjectTMP text = getChildByName<TextObjectTMP>("Text");
            if (text != null)
            {
                text.setTextAsIs(myValue.ToString(CultureInfo.InvariantCulture));
            }
            if (notify && myOnValueChangeDelegate != null)
            {
                myOnValueChangeDelegate(myValue);
            }
        }

        /// <summary>Sets the top of the range, bringing the value within it.</summary>
        public void setMaxValue(float maxValue, bool notify = false)
        {
            myMaxValue = maxValue;
            if (myValue > maxValue)
            {
                setValue(maxValue, notify);
            }
        }

        public void incValue()
        {
            setValue(myValue + myStep, true);
        }

        public void decValue()
        {
            setValue(myValue - myStep, true);
        }

        /// <summary>A read-only control shows its value; its buttons take no presses.</summary>
        public void setReadOnly(bool isReadOnly)
        {
            if (myUpButton != null)
            {
                myUpButton.setEnabled(!isReadOnly);
            }
            if (myDownButton != null)
            {
                myDownButton.setEnabled(!isReadOnly);
            }
        }

        public void setOnValueChangeDelegate(OnValueChangeDelegate onValueChange)
        {
            myOnValueChangeDelegate = onValueChange;
        }

        public void setOnValueUpdateDelegate(OnValueUpdateDelegate onValueUpdate)
        {
            myOnValueUpdateDelegate = onValueUpdate;
        }

        private float clamp(float value)
        {
            return value < myMinValue ? myMinValue : value > myMaxValue ? myMaxValue : value;
        }
    }
}
