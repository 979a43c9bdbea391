/*
 * A tree node for list rows, holding its child nodes and its own row height, with a recursive
 * total height for the node and everything under it.
 */
using UnityEngine;
using ni.ui;

namespace EditorWindows
{
    public class TreeListItem : UIWindowBase
    {
        private System.Collections.Generic.List<TreeListItem> myItems = new System.Collections.Generic.List<TreeListItem>();
        
        protected float itemHeight = 0.45f;

        protected override void onCreated()
        {
        }

        public void AddChild(TreeListItem pItem)
        {
            myItems.Add(pItem);
        }
        
        public System.Collections.Generic.List<TreeListItem> GetChildren()
        {
            return myItems;
        }
        
        /// <summary>
        /// Returns the node's own height plus every descendant's total: a node of 0.45 with two
        /// childless children of 0.45 gives 1.35. A child added twice is counted twice.
        /// </summary>
        public float GetTotalHeight()
        {
            float pHeight = itemHeight;

            for (int idx = 0; idx < myItems.Count; idx++)
            {
                pHeight += myItems[idx].GetTotalHeight();
            }
            
            return pHeight;
        }
        
        public float GetItemHeight()
        {
            return itemHeight;
        }
        
        public void SetItemHeight(float pSize)
        {
            itemHeight = pSize;
        }
    }
}
