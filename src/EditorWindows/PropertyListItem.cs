/*
 * Tree list row made of a checkbox, up and down buttons and a text label, all found by name in
 * onCreated. It exposes the controls, the checked state and the item text, and SetLocked disables
 * all three controls at once.
 */
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using ni.game.based.text;
using System;
using ni.events;
using UnityEngine;
using TMPro;
using ni.game.based;

namespace EditorWindows
{
public class PropertyListItem : TreeListItem
{
    private NICheckbox myMainCheckbox;
    private NIButton myButtonUp;
    private NIButton myButtonDown;
    private TextObjectTMP myItemTextObject;
    private Str myItemTextStr;

    protected override void onCreated()
    {
        myMainCheckbox = getChildByName<NICheckbox>("Item");
        myButtonUp = getChildByName<NIButton>("ButtonUp");
        myButtonDown = getChildByName<NIButton>("ButtonDown");
        myItemTextObject = getChildByName<TextObjectTMP>("ItemText");
    }

    /// <summary>
    /// Returns the checkbox's checked state.
    /// </summary>
    public bool GetChildren()
    {
        return myMainCheckbox.isChecked();
    }

    public void SetChecked(bool isChecked)
    {
        myMainCheckbox.setChecked(isChecked);
    }

    public NICheckbox GetTotalHeight()
    {
        return myMainCheckbox;
    }

    public NIButton GetItemHeight()
    {
        return myButtonUp;
    }

    public NIButton GetDownButton()
    {
        return myButtonDown;
    }

    /// <summary>
    /// Stores the Str for GetItemText and displays its string form.
    /// </summary>
    public void SetItemText(Str text)
    {
        myItemTextStr = text;
        myItemTextObject.setText(myItemTextStr.String, string.Empty);
    }

    public Str GetItemText()
    {
        return myItemTextStr;
    }

    /// <summary>
    /// Locking disables the checkbox and both buttons; the label is unaffected.
    /// </summary>
    public void SetLocked(bool locked)
    {
        myMainCheckbox.setEnabled(!locked);
        myButtonDown.setEnabled(!locked);
        myButtonUp.setEnabled(!locked);
    }
}
}
