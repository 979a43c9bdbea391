/*
 * Forwards Unity EventSystem pointer clicks on its GameObject to callbacks added with += and
 * removed with -=; with none attached, a click does nothing.
 */
using Audio;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ni.ui
{
    public class ClickAction : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
    {
        private ActionCallback OnClick;

        public void addClickDelegate(ActionCallback clickDelegate) => this.OnClick += clickDelegate;

        public void removeClickDelegate(ActionCallback clickDelegate) => this.OnClick -= clickDelegate;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (this.OnClick == null)
                return;
            this.OnClick();
        }
    }
}
