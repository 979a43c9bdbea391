/*
 * Builds the list from child buttons found once in onCreated. initialize then supplies the item
 * texts, and each item button's listener routes a press through selectFromList. The number of item
 * buttons caps how many items can ever be shown.
 */
using System.Collections;
using System.Collections.Generic;
using Audio;
using ni.utils.str;

namespace ni.game.based.ui
{
    /// <summary>
    ///     NIDropDownList's counterpart drawn by animator objects: "DropdownButton" (its "Text" showing the
    ///     selection) opens and closes the list of item buttons ("ItemButton0"...); a pressed item becomes
    ///     the selection and the select delegate hears of it.
    /// </summary>
    public class DropDownListMesh : BaseObject
    {
        private readonly List<NIButtonMesh> myItemButtons = new List<NIButtonMesh>();
        private readonly List<Str> myItems = new List<Str>();
        private int mySelectedIndex = -1;
        private NIButtonMesh myDropdownButton;
        private ActionCallback myOnSelectItemDelegate;

        protected override void onCreated()
        {
            base.onCreated();
            myDropdownButton = getChildByName<NIButtonMesh>("DropdownButton");
            if (myDropdownButton != null)
            {
                // Toggles the list: it opens when the first item button is hidden and closes
                // otherwise. With no item buttons it only ever hides.
                myDropdownButton.addListener(button => showList(myItemButtons.Count > 0 && !myItemButtons[0].isActive()));
            }
            // Collects ItemButton0, ItemButton1 and so on until the first missing name, so
            // children ItemButton0, ItemButton1 and ItemButton3 give two buttons.
            for (NIButtonMesh item = getChildByName<NIButtonMesh>("ItemButton0"); item != null; item = getChildByName<NIButtonMesh>("ItemButton" + myItemButtons.Count))
            {
                // The index is copied to a local so each listener keeps its own value instead of
                // reading the final count.
                int index = myItemButtons.Count;
                item.addListener(button => selectFromList(index));
                myItemButtons.Add(item);
            }
            showList(false);
        }

        /// <summary>Takes the items (strings or Str), selecting the first.</summary>
        public void initialize(IEnumerable items)
        {
            myItems.Clear();
            foreach (object item in items)
            {
                myItems.Add(Str.create(item.ToString()));
            }
            // An empty sequence leaves no selection (-1) and a blank button text.
            setSelectedItemIndex(myItems.Count > 0 ? 0 : -1);
            showList(false);
        }

        public Str getSelectedItem()
        {
            // Null when nothing is selected.
            return mySelectedIndex >= 0 ? myItems[mySelectedIndex] : null;
        }

        public int getSelectedItemIndex()
        {
            return mySelectedIndex;
        }

        public void setSelectedItem(Str item)
        {
            // An item not in the list gives -1, which clears the selection.
            setSelectedItemIndex(myItems.IndexOf(item));
        }

        public void setReadOnly(bool isReadOnly)
        {
            if (myDropdownButton != null)
            {
                myDropdownButton.setEnabled(!isReadOnly);
            }
            if (isReadOnly)
            {
                showList(false);
            }
        }

        public void setOnSelectItemDelegate(ActionCallback onSelectItem)
        {
            myOnSelectItemDelegate = onSelectItem;
        }

        /// <summary>
        /// There is no range check, so the index must be -1 or below the item count.
        /// </summary>
        private void setSelectedItemIndex(int index)
        {
            mySelectedIndex = index;
            NIDropDownList.setButtonText(myDropdownButton, index >= 0 ? myItems[index].String : string.Empty);
        }

        private void showList(bool isShown)
        {
            for (int i = 0; i < myItemButtons.Count; i++)
            {
                // A button is shown only while the list is open and an item exists for it; the
                // texts are refreshed each time the list opens.
                myItemButtons[i].setActive(isShown && i < myItems.Count);
                if (isShown && i < myItems.Count)
                {
                    NIDropDownList.setButtonText(myItemButtons[i], myItems[i].String);
                }
            }
        }

        private void selectFromList(int index)
        {
            // The list is closed and the selection stored before the delegate runs, so the
            // delegate reads the new selection.
            showList(false);
            setSelectedItemIndex(index);
            if (myOnSelectItemDelegate != null)
            {
                myOnSelectItemDelegate();
            }
        }
    }
}
