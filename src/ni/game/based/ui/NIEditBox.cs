namespace ni.game.based.ui
{
    /// <summary>The editor's text field: its value, and a delegate told of the values typed.</summary>
    public class NIEditBox : InputFieldObject
    {
        public delegate void OnValueChangeDelegate(string value);

        private OnValueChangeDelegate myOnValueChangeDelegate;

        public string getValue()
        {
            return getText();
        }

        /// <summary>Sets the value; the delegate hears of it when notify is set.</summary>
        public void setValue(string value, bool notify = false)
        {
            setText(value);
            if (notify)
            {
                onValueChanged();
            }
        }

        public void setOnValueChangeDelegate(OnValueChangeDelegate onValueChange)
        {
            myOnValueChangeDelegate = onValueChange;
        }

        protected override void onValueChanged()
        {
            base.onValueChanged();
            if (myOnValueChangeDelegate != null)
            {
                myOnValueChangeDelegate(getText());
            }
        }
    }
}
