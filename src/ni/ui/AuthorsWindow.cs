using System;
using Audio;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    public class AuthorsWindow : UIWindowBase
    {
        private NISlideAreaNew mySlider;
        private uint myItemsCount;
        private FloatCallback myFrameListener;
        private float myStep;
        private float myCurrentValue;

        protected override void onCreated()
        {
            base.onCreated();
            this.mySlider = this.getChildByName<NISlideAreaNew>("NISlideAreaNew");
            this.myItemsCount = this.getItemsCount();
            this.setup();
        }

        public void setBackButtonAction(string action)
        {
            if (this.myBackButtonMesh == null)
                return;
            this.myBackButtonMesh.BUTTON_ACTION = action;
        }

        private uint getItemsCount()
        {
            uint num = 0;
            // Counting stops at the first key that localizes to itself: if %credits_1% to
            // %credits_3% resolve but %credits_4% comes back unchanged, the count is 3.
            while (GameContext.locale.LocalizeKey(Str.create("%credits_" + (num + 1U) + "%")) != "%credits_" + (num + 1U) + "%")
                ++num;
            return num;
        }

        private void setup()
        {
            IGridLayout contentContainer = this.mySlider.getContentContainer();
            contentContainer.setGridItemTemplate("Data/Windows/AuthorsBoxLine");
            contentContainer.setParameters(1U, 0U, 0.1f, 0.1f);
            contentContainer.setup(Str.isNullOrEmpty(GameSettings.CopyrightLocalizationKey) ? this.myItemsCount + 15U : this.myItemsCount + 20U, (OnProvideViewDelegate) ((id, item) =>
            {
                if (id < this.myItemsCount)
                    ((BaseObject) item).setText("lineText", "%credits_" + (id + 1) + "%", "");
                else if (id == this.myItemsCount && !Str.isNullOrEmpty(GameSettings.CopyrightLocalizationKey))
                    ((BaseObject) item).setText("lineText", GameSettings.CopyrightLocalizationKey.String, "");
                else
                    ((BaseObject) item).setText("lineText", string.Empty, "");
            }));
            // With no credits nothing scrolls and no frame listener is registered.
            if (this.myItemsCount == 0U)
                return;
            // Speed scales with the number of credits: 40 credits give a step of 0.00002 per unit
            // of clamped elapsed value.
            this.myStep = this.myItemsCount / 2E+06f;
            this.myFrameListener = (FloatCallback) (elapsed =>
            {
                // Each call moves between 1 and 20 steps; once the position passes 1 it wraps back
                // to 0.
                float num = Mathf.Clamp(elapsed, 1f, 20f);
                this.myCurrentValue += this.myStep * num;
                if (this.myCurrentValue > 1f)
                    this.myCurrentValue = 0.0f;
                if (this.mySlider != null && this.mySlider.isAlive())
                    this.mySlider.setContentPosition(this.myCurrentValue);
            });
            GameContext.jobProcessor.AddFrameListener(this.myFrameListener);
            this.addDestroyHandler((HookHandler) (() =>
            {
                if (this.myFrameListener == null)
                    return;
                GameContext.jobProcessor.RemoveFrameListener(this.myFrameListener);
            }));
        }
    }
}
