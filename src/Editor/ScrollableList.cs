/*
 * Shows part of a longer list of child objects along one axis, horizontal or vertical. Starting
 * from a first visible index, items are stacked from one edge of a fixed display span until it is
 * filled, and all other items are hidden. A layout window loaded from myWindowPath supplies the
 * container, plus an optional scroll bar, up and down buttons and background sprite, each found by
 * name. Item changes, scrolling and the buttons each update the list or the first index, then redo
 * the layout with fillContainerWithItems.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.game.based;
using ni.ui;
using ni.utils.str;
using ni.serialization;
using ni.game.based.ui;
using Collections;
using Tweening;

namespace Editor
{
    public class ScrollableList : ni.game.based.BaseObject
    {
        /// <summary>
        /// Items in display order; every item needs a size in myItemSize, which the layout looks up
        /// by item.
        /// </summary>
        private List<BaseObject> myItems = new List<BaseObject>();
        private KeyValueMap<BaseObject, float> myItemSize = new KeyValueMap<BaseObject, float>();
        
        private Str myWindowPath;
        private UIWindowBaseObject myWindowObject;
        private NIScroll myScroll;
        private int myFirstVisibleItemIndex;
        private NIButton myButtonUp, myButtonDown;
        private BaseObject myContainer;
        private SpriteObject myBack;
        /// <summary>
        /// Visible length along the scroll axis, centred on the container origin, so the span runs
        /// from -myDisplaySize / 2 to +myDisplaySize / 2.
        /// </summary>
        private float myDisplaySize;
        private bool isHorizontal;

        protected override void onCreated()
        {
            base.onCreated();
            myWindowObject = GameContext.windowManager.createAsControl<UIWindowBaseObject>("container");
            myWindowObject.loadFromFile(myWindowPath);
            addChild(myWindowObject);

            myScroll = getChildByName<NIScroll>("Scroll");
            if (myScroll != null)
            {
                myScroll.setChangeScrollDelegate(onScrollChange);
                myScroll.setPercentage(0f);
            }

            myButtonDown = getChildByName<NIButton>("ButtonDown");
            if (myButtonDown != null)
            {
                myButtonDown.addListener(buttonDownEventListener);
            }

            myButtonUp = getChildByName<NIButton>("ButtonUp");
            if (myButtonUp != null)
            {
                myButtonUp.addListener(buttonUpEventListener);
            }
            
            myContainer = getChildByName<BaseObject>("Container");
            myBack = getChildByName<SpriteObject>("SpriteBack");
            // The wheel stays off until the pointer enters the back sprite and goes off again when
            // it leaves, so the wheel only scrolls this list while it is hovered.
            if (myBack != null && myScroll != null && myScroll.getWheelEnabled())
            {
                myScroll.setWheelEnabled(false);
                myBack.addOnRaycastEnterDelegate(onBackRaycastEnter);
                myBack.addOnRaycastLeaveDelegate(onBackRaycastLeave);
            }

            ActivateContainer();
        }

        /// <summary>
        /// The item is hidden first; the layout shows it again only if it lands inside the visible
        /// span. Sizes are lengths along the scroll axis.
        /// </summary>
        public void AddItem(BaseObject pItem, float pItemSize)
        {
            pItem.setActive(false);
            myItems.Add(pItem);
            myItemSize.set(pItem, pItemSize);
            myContainer.addChild(pItem);
            fillContainerWithItems();
        }

        public void RemoveItem(BaseObject pItem)
        {
            pItem.setActive(false);
            myItems.Remove(pItem);
            myItemSize.remove(pItem);
            fillContainerWithItems();
        }

        public void InsertItem(int pIndex, BaseObject pItem, float pItemSize)
        {
            pItem.setActive(false);
            myItems.Insert(pIndex, pItem);
            myItemSize.set(pItem, pItemSize);
            myContainer.addChild(pItem);
            fillContainerWithItems();
        }
        
        public int IndexOfItem(BaseObject pItem)
        {
            return myItems.IndexOf(pItem);
        }
        
        /// <summary>
        /// Always jumps back to the first item, but only activates the container and registers it
        /// for updates while this object is active in the hierarchy.
        /// </summary>
        public void ActivateContainer()
        {
            if (myContainer != null)
            {
                if (isActiveDeeply())
                {
                    myContainer.setActive(true);
                    myContainer.registerForUpdates();
                }
            
                myFirstVisibleItemIndex = 0;
                fillContainerWithItems();    
            }
        }

        public override void serialize(JsonSerializer pSerializer)
        {
            base.serialize(pSerializer);
            pSerializer.add("windowPath", myWindowPath.String);
            pSerializer.add("displaySize", myDisplaySize);
            pSerializer.add("isHorizontal", isHorizontal);
        }
        
        /// <summary>
        /// onCreated runs here only when pOriginal is true, and only after the window path and
        /// sizes are read, because it loads the layout from myWindowPath.
        /// </summary>
        protected override void _unSerializeImpl(JsonSerializer pSerializer, bool pOriginal)
        {
            base._unSerializeImpl(pSerializer, false);
            myWindowPath = pSerializer.getStr("windowPath");
            myDisplaySize = pSerializer.getFloat("displaySize");
            isHorizontal = pSerializer.getBool("isHorizontal");
            
            if (pOriginal)
                onCreated();
        }

        /// <summary>
        /// Start edge of the span: left (-half) when horizontal, top (+half) when vertical, since
        /// items are stacked toward +x or toward -y.
        /// </summary>
        private float getVisibleMinPosition()
        {
            if (isHorizontal)
            {
                return -myDisplaySize / 2f;
            }
            else
            {
                return (myDisplaySize) / 2f;
            }
        }
        
        private void fillContainerWithItems()
        {
            if (myItems == null)
                return;
            
            // Every item is hidden first, so items before the first visible index stay hidden;
            // then items from that index are shown and stacked until the running edge passes the
            // far end. For example, vertical with display size 4 and item size 1: centres go at y
            // 1.5, 0.5, -0.5, -1.5 and -2.5, and the edge after the fifth item is -3, which is
            // below -2, so five items show and the last one reaches past the bottom.
            float currentPosition = getVisibleMinPosition();
            for (int i = 0; i < myItems.Count; i++)
            {
                myItems[i].setActive(false);
            }
            
            for (int i = myFirstVisibleItemIndex; i < myItems.Count; i++)
            {
                float itemSize = myItemSize.get(myItems[i]);
                myItems[i].setActive(true);
                if (isHorizontal)
                {
                    myItems[i].transform.localPosition = new Vector3(currentPosition + itemSize / 2f, 0f, -0.01f);
                    currentPosition += itemSize;
                    if (currentPosition > (myDisplaySize / 2f))
                        return;
                }
                else
                {
                    myItems[i].transform.localPosition = new Vector3(0f, currentPosition - itemSize / 2f, -0.01f);
                    currentPosition -= itemSize;
                    if (currentPosition < (-myDisplaySize / 2f))
                        break;
                }
            }
        }   

        public void ClearItems()
        {
            for (int i = 0; i < myItems.Count; i++)
            {
                myItems[i].setActive(false);
            }
            myItems.Clear();
            myItemSize.clear();
            myFirstVisibleItemIndex = 0;
        }
        
        #region SCROLL

        private void onScrollChange()
        {
            // Maps the scroll percentage to an index: 0.5 with 10 items gives 5, and 1.0 gives 10,
            // which is clamped to 9. With no items the first clamp gives -1 and the second brings
            // it back to 0. The layout is redone only when the index changes.
            int idx = (int) (myScroll.getPercentage() * myItems.Count);
            if (idx >= myItems.Count)
            {
                idx = myItems.Count - 1;
            }

            if (idx < 0)
            {
                idx = 0;
            }
            
            if (myFirstVisibleItemIndex != idx)
            {
                myFirstVisibleItemIndex = idx;
                fillContainerWithItems();
            }
        }

        #endregion
        
        #region BUTTON

        /// <summary>
        /// Moves the start one item down the list, stopping at the last item, which then is the
        /// only one laid out.
        /// </summary>
        private void buttonDownEventListener(NIButtonBase pButton)
        {
            if (myFirstVisibleItemIndex < myItems.Count - 1)
            {
                myFirstVisibleItemIndex++;
                fillContainerWithItems();
            }
        }

        private void buttonUpEventListener(NIButtonBase pButton)
        {
            if (myFirstVisibleItemIndex > 0)
            {
                myFirstVisibleItemIndex--;
                fillContainerWithItems();
            }
        }

        #endregion

        #region BACK

        private void onBackRaycastEnter()
        {
            myScroll.setWheelEnabled(true);
        }

        private void onBackRaycastLeave()
        {
            myScroll.setWheelEnabled(false);
        }

        #endregion
    }
}
