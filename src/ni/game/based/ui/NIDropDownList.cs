/*
 * The item buttons are found once, when the object is created, and are reused for every item list.
 * initialize replaces myItems and selects the first item. Opening the list gives each of the first
 * buttons its item's text, and a press on one goes through selectFromList. That method hides the
 * list, stores the index, rewrites the dropdown text and then calls the select delegate. myItems
 * and mySelectedIndex are shared by all of these, with -1 meaning no selection. Items past the
 * number of buttons never get a button, but nextItem and prevItem can still reach them.
 */
using System.Collections;
using System.Collections.Generic;
using Collections;
using ni.game.based.text;
using ni.utils.str;

namespace ni.game.based.ui
{
    /// <summary>
    ///     A list of items one of which is selected: "DropdownButton" (its "Text" showing the selection)
    ///     opens and closes the list, whose item buttons ("ItemButton0", "ItemButton1"...) show the first
    ///     items; a pressed item becomes the selection and the select delegate hears of it.
    /// </summary>
    public class NIDropDownList : BaseObject
    {
        /// <summary>
        /// It takes no arguments, so listeners read the new selection back through getSelectedItem
        /// or getSelectedItemIndex.
        /// </summary>
        public delegate void OnSelectItemDelegate();

        public delegate void OnSetupItemButtonDelegate(int index, NIButton button);

        protected readonly List<NIButton> myDropdownListButtons = new List<NIButton>();

        private readonly List<Str> myItems = new List<Str>();
        private int mySelectedIndex = -1;
        private NIButton myDropdownButton;
        private OnSelectItemDelegate myOnSelectItemDelegate;
        private OnSetupItemButtonDelegate myOnSetupItemButtonDelegate;

        protected override void onCreated()
        {
            base.onCreated();
            myDropdownButton = getChildByName<NIButton>("DropdownButton");
            if (myDropdownButton != null)
            {
                myDropdownButton.addListener(button => showList(!isListShown()));
            }
            // Each next name is built from the count found so far, so the search stops at the
            // first gap: ItemButton0, ItemButton1 and ItemButton3 give only two buttons.
            for (NIButton item = getChildByName<NIButton>("ItemButton0"); item != null; item = getChildByName<NIButton>("ItemButton" + myDropdownListButtons.Count))
            {
                // The index is declared inside the loop body, so each listener captures its own
                // fixed position rather than the count at the time of the press.
                int index = myDropdownListButtons.Count;
                item.addListener(button => selectFromList(index));
                myDropdownListButtons.Add(item);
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
            // An empty sequence leaves no selection (-1) and an empty dropdown text.
            setSelectedItemIndex(myItems.Count > 0 ? 0 : -1);
            showList(false);
        }

        public void initialize(ActionList<Str> items)
        {
            var list = new List<Str>();
            for (int i = 0; i < items.size(); i++)
            {
                list.Add(items.get(i));
            }
            initialize(list);
        }

        public Str getItem(int index)
        {
            return myItems[index];
        }

        public Str getSelectedItem()
        {
            // With no selection (-1) this returns null instead of indexing the list.
            return mySelectedIndex >= 0 ? myItems[mySelectedIndex] : null;
        }

        public int getSelectedItemIndex()
        {
            return mySelectedIndex;
        }

        public void setSelectedItemIndex(int index)
        {
            mySelectedIndex = index;
            // The index must be -1 or within myItems, since it is used directly as a list index.
            // Unlike selectFromList, this does not call the select delegate.
            setDropdownText(index >= 0 ? myItems[index].String : string.Empty);
        }

        public void setSelectedItem(Str item)
        {
            // An item that is not in the list gives -1, which clears the selection and the
            // dropdown text.
            setSelectedItemIndex(myItems.IndexOf(item));
        }

        public void setDropdownText(string text)
        {
            setButtonText(myDropdownButton, text);
        }

        /// <summary>Selects the next item, as the player would.</summary>
        public void nextItem()
        {
            // This stops at the last item without wrapping. It goes through selectFromList, so the
            // select delegate is called, as it would be for a press.
            if (mySelectedIndex + 1 < myItems.Count)
            {
                selectFromList(mySelectedIndex + 1);
            }
        }

        public void prevItem()
        {
            if (mySelectedIndex > 0)
            {
                selectFromList(mySelectedIndex - 1);
            }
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

        public void setOnSelectItemDelegate(OnSelectItemDelegate onSelectItem)
        {
            myOnSelectItemDelegate = onSelectItem;
        }

        public void setOnSetupItemButtonDelegate(OnSetupItemButtonDelegate onSetupItemButton)
        {
            myOnSetupItemButtonDelegate = onSetupItemButton;
        }

        private bool isListShown()
        {
            // Whether the list is open is read from the first button's active flag. With no item
            // buttons it never counts as open, so the dropdown button's toggle has nothing to
            // show.
            return myDropdownListButtons.Count > 0 && myDropdownListButtons[0].isActive();
        }

        /// <summary>Shows the item buttons there are items for, each told its item (and set up by the delegate).</summary>
        private void showList(bool isShown)
        {
            for (int i = 0; i < myDropdownListButtons.Count; i++)
            {
                NIButton button = myDropdownListButtons[i];
                // Buttons past the item count stay hidden. For example, with 5 buttons and 3
                // items, buttons 3 and 4 are inactive.
                button.setActive(isShown && i < myItems.Count);
                if (isShown && i < myItems.Count)
                {
                    setButtonText(button, myItems[i].String);
                    if (myOnSetupItemButtonDelegate != null)
                    {
                        // The setup delegate runs every time the list opens, after the button's
                        // text has been set.
                        myOnSetupItemButtonDelegate(i, button);
                    }
                }
            }
        }

        private void selectFromList(int index)
        {
            // The list closes before the selection changes, so the select delegate always sees it
            // closed and the new text already set.
            showList(false);
            setSelectedItemIndex(index);
            if (myOnSelectItemDelegate != null)
            {
                myOnSelectItemDelegate();
            }
        }

        /// <summary>Shows the text on the button's "Text" child.</summary>
        internal static void setButtonText(BaseObject button, string text)
        {
            // A missing button or a missing "Text" child is passed over without changing anything.
            TextObjectTMP textObject = button != null ? button.getChildByName<TextObjectTMP>("Text") : null;
            if (textObject != null)
            {
                textObject.setTextAsIs(text);
            }
        }
    }
}
