namespace ni.ui.controls
{
    /// <summary>
    ///     A checkbox made of an animator object: a press toggles it before its listeners hear of it; the
    ///     animator's second sequence, when it has one, shows it checked.
    /// </summary>
    public class CheckboxControl : ButtonBaseControl
    {
        private bool myIsChecked;

        public bool isChecked()
        {
            return myIsChecked;
        }

        public void setChecked(bool isChecked)
        {
            myIsChecked = isChecked;
            if (getSequences().size() > 1)
            {
                setSequence(isChecked ? 1 : 0);
            }
        }

        protected override void press()
        {
            setChecked(!myIsChecked);
            base.press();
        }
    }
}
