/*
 * A tree list row made of three checkboxes and a text label, which are found by name when the row
 * is created. The getters and setters forward to those controls, and the label text is also kept
 * as a Str so it can be read back.
 */
using ni.game.based.text;
using ni.game.based.ui;
using ni.utils.str;

namespace EditorWindows
{
    public class CheckboxListItem : TreeListItem
    {
        private NICheckbox myMainCheckbox;
        private NICheckbox mySelectCheckbox;
        private NICheckbox myDropdownCheckbox;
        private TextObjectTMP myItemTextObject;
        private Str myItemTextStr;
        
        protected override void onCreated()
        {
            myMainCheckbox = getChildByName<NICheckbox>("Item");
            mySelectCheckbox = getChildByName<NICheckbox>("SelectCheckbox");
            myDropdownCheckbox = getChildByName<NICheckbox>("DropdownCheck");
            myItemTextObject = getChildByName<TextObjectTMP>("ItemText");
        }

        /// <summary>
        /// The `new` keyword hides the base TreeListItem members of the same names, here returning
        /// checkbox states as bool. Calls made through a TreeListItem reference still reach the
        /// base child list and height methods.
        /// </summary>
        public new bool GetChildren()
        {
            return myMainCheckbox.isChecked();
        }

        public void SetMainChecked(bool pValue)
        {
            myMainCheckbox.setChecked(pValue);
        }
        
        public new bool GetTotalHeight()
        {
            return mySelectCheckbox.isChecked();
        }

        public void SetSelectChecked(bool pValue)
        {
            mySelectCheckbox.setChecked(pValue);
        }
        
        public new bool GetItemHeight()
        {
            return myDropdownCheckbox.isChecked();
        }

        public void SetDropdownChecked(bool pValue)
        {
            myDropdownCheckbox.setChecked(pValue);
        }

        public NICheckbox MainCheckbox()
        {
            return myMainCheckbox;
        }
        
        public NICheckbox SelectCheckbox()
        {
            return mySelectCheckbox;
        }
        
        public NICheckbox DropdownCheckbox()
        {
            return myDropdownCheckbox;
        }

        /// <summary>
        /// Keeps the Str for GetItemText and shows its string on the text object.
        /// </summary>
        public void SetItemText(Str pStr)
        {
            myItemTextStr = pStr;
            myItemTextObject.setText(myItemTextStr.String);
        }
        
        public Str GetItemText()
        {
            return myItemTextStr;
        }
    }
}
