/*
 * Builds a row of icons and texts. Each add creates a child object, appends it to myItems and
 * calls arrange, which lays every item out again from the left and resizes the line's window to
 * fit them. clear destroys the items and arranges the empty line, which leaves its window zero
 * wide and zero high.
 */
using System.Collections.Generic;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
    /// <summary>A line of icons and texts set one after another, left to right, centred on the line's middle.</summary>
    public class FormattedLine : NIContainer
    {
        /// <summary>The room between two items of the line.</summary>
        private const float ITEM_GAP = 0.04f;

        /// <summary>
        /// The items in the order they were added, which is also their left-to-right order; arrange
        /// reads only this list.
        /// </summary>
        private readonly List<BaseObject> myItems = new List<BaseObject>();

        /// <summary>The icon of the variable's resource.</summary>
        public void addIcon(CalcVarBase variable)
        {
            addIcon(LogicHelper.getIconName(variable.getName()));
        }

        public void addIcon(Str iconName)
        {
            MeshAnimatorObject icon = createObject<MeshAnimatorObject>();
            icon.name = "icon" + myItems.Count;
            icon.setMesh(iconName);
            Vector3 size = icon.getBoundsSize();
            // The window is the bounds size, shifted back by half of it on both axes, so arrange,
            // which subtracts the window's X, puts the icon's origin half its width to the right
            // of its slot's left edge.
            icon.setWindowX(-size.x / 2f);
            icon.setWindowY(-size.y / 2f);
            icon.setWindowWidth(size.x);
            icon.setWindowHeight(size.y);
            add(icon);
        }

        /// <summary>A text as it is, in the font style.</summary>
        public void addText(string text, Str fontStyle)
        {
            TextObjectTMP textObject = createObject<TextObjectTMP>();
            textObject.name = "text" + myItems.Count;
            textObject.setFontStyle(fontStyle);
            textObject.setAlignment("Left");
            textObject.applyAlignment();
            textObject.setTextAsIs(text);
            add(textObject);
        }

        private void add(BaseObject item)
        {
            myItems.Add(item);
            addChild(item, Vector3.zero, false);
            arrange();
        }

        /// <summary>Takes all the items away.</summary>
        public void clear()
        {
            for (int i = 0; i < myItems.Count; i++)
            {
                // Each item is destroyed before the list is emptied, so none stays on screen after
                // clear.
                myItems[i].destroy();
            }
            myItems.Clear();
            arrange();
        }

        private void arrange()
        {
            float height = 0f;
            for (int i = 0; i < myItems.Count; i++)
            {
                height = Mathf.Max(height, myItems[i].getWindowHeight());
            }
            float x = 0f;
            for (int i = 0; i < myItems.Count; i++)
            {
                BaseObject item = myItems[i];
                // Each item moves down by half the room it leaves under the tallest one: with
                // heights 0.5 and 0.3, the shorter item's top goes to -0.1.
                float top = -(height - item.getWindowHeight()) / 2f;
                item.transform.localPosition = new Vector3(x - item.getWindowX(), top + item.getWindowY(), 0f);
                x += item.getWindowWidth() + ITEM_GAP;
            }
            // With widths 0.3 and 0.2, x ends at 0.58; the trailing gap is taken off for a width
            // of 0.54, and an empty line gets 0 rather than -0.04.
            setWindowWidth(myItems.Count == 0 ? 0f : x - ITEM_GAP);
            setWindowHeight(height);
        }
    }
}
