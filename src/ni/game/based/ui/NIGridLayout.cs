using System.Collections.Generic;
using ni.ui;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.based.ui
{
    /// <summary>
    ///     Items made from one window file (the template), set in a grid row by row: so many columns (and rows, when
    ///     not 0), with gaps between them; each item is as high as setItemHeight says, or as what it holds. The caller
    ///     fills each item as it is made. Only the items within the visible band count as visible; the others hide.
    /// </summary>
    public class NIGridLayout : BaseObject, IGridLayout
    {
        private readonly List<UIWindowBaseObject> myItems = new List<UIWindowBaseObject>();
        private string myTemplatePath;
        private uint myColumns = 1;
        private uint myRows;
        private float myColumnGap;
        private float myRowGap;
        private float myItemHeight;

        public void setParameters(uint columns, uint rows, float columnGap, float rowGap)
        {
            myColumns = columns == 0 ? 1 : columns;
            myRows = rows;
            myColumnGap = columnGap;
            myRowGap = rowGap;
        }

        public string getGridItemTemplate()
        {
            return myTemplatePath;
        }

        public void setGridItemTemplate(string templatePath)
        {
            myTemplatePath = templatePath;
        }

        public void setItemHeight(float itemHeight)
        {
            myItemHeight = itemHeight;
        }

        /// <summary>Makes the items anew (no more than the rows hold), each filled by the delegate, and sets them in the grid.</summary>
        public void setup(uint count, OnProvideViewDelegate onProvideView)
        {
            for (int i = 0; i < myItems.Count; i++)
            {
                myItems[i].destroy();
            }
            myItems.Clear();
            if (myRows > 0 && count > myRows * myColumns)
            {
                count = myRows * myColumns;
            }
            float x = 0f;
            float y = 0f;
            float rowHeight = 0f;
            float right = 0f;
            for (int i = 0; i < count; i++)
            {
                UIWindowBaseObject item = GameContext.windowManager.createAsControl<UIWindowBaseObject>(myTemplatePath);
                item.loadFromFile(Str.create(myTemplatePath));
                addChild(item, Vector3.zero, false);
                myItems.Add(item);
                onProvideView(i, item);
                item.NeedRepack = true;
                item.layout();
                float height = myItemHeight > 0f ? myItemHeight : item.getWindowHeight();
                if (i % myColumns == 0 && i > 0)
                {
                    x = 0f;
                    y -= rowHeight + myRowGap;
                    rowHeight = 0f;
                }
                item.transform.localPosition = new Vector3(x - item.getWindowX(), y + item.getWindowY(), item.transform.localPosition.z);
                right = Mathf.Max(right, x + item.getWindowWidth());
                x += item.getWindowWidth() + myColumnGap;
                rowHeight = Mathf.Max(rowHeight, height);
            }
            setWindowWidth(right);
            setWindowHeight(count > 0 ? rowHeight - y : 0f);
            if (Parent != null)
            {
                Parent.layout();
            }
        }

        /// <summary>The item's view while it is visible, null otherwise.</summary>
        public IWindowControl getVisibleItemView(int index)
        {
            return index >= 0 && index < myItems.Count && myItems[index].isActive() ? myItems[index] : null;
        }

        /// <summary>Shows the items that reach between top and bottom (in the grid's own coordinates), hides the others.</summary>
        public void setVisibleBand(float top, float bottom)
        {
            for (int i = 0; i < myItems.Count; i++)
            {
                UIWindowBaseObject item = myItems[i];
                float itemTop = item.transform.localPosition.y - item.getWindowY();
                float itemBottom = itemTop - (myItemHeight > 0f ? myItemHeight : item.getWindowHeight());
                item.setActive(itemBottom < top && itemTop > bottom);
            }
        }
    }
}
