/*
 * Modal message window that destroys itself on any mouse click that arrives 100 ms or more after
 * it is created. A blinking "click to continue" tween starts at creation. The destroy handler
 * stops that tween, runs myClosedDelegate and removes the click listener.
 */
namespace rescueteam.ui
{
    using Tweening;
    using Audio;
    using Collections;
    using ni.events;
    using ni.game.based.text;
    using ni.ui;
    using ni.utils.str;

    public class AnyClickWindow : UIWindowBase
    {
        /// <summary>
        /// Optional callback run from the destroy handler, so it fires however the window gets
        /// destroyed, not only after a click.
        /// </summary>
        public ActionCallback myClosedDelegate;
        private TextObjectTMP myClickToContinueText;
        private TextObjectTMP myText;
        private ITweener myClickToContinueTextTween;
        private IListenerHolder myClickEventListener;
        private const int clickListenerDelayInMilliseconds = 100;

        protected override void onCreated()
        {
            base.onCreated();

            this.myText = this.getChildByName<TextObjectTMP>("Text");

            this.myClickToContinueText = this.getChildByName<TextObjectTMP>("ClickToContinueText");
            this.myClickToContinueTextTween = new TweenGroup(TweenFactory.BuildAlphableFadeTween(this.myClickToContinueText, false, 1f, 0f, 1f, null), false).Play(true);
            TweenManager.addTween(this.myClickToContinueTextTween);

            // The click listener is attached only after 100 ms, so a click delivered before then
            // does not close the window.
            GameContext.jobProcessor.Schedule(clickListenerDelayInMilliseconds, delegate
            {
                this.myClickEventListener = this.listenEvents<MouseClickEvent>(delegate (MouseClickEvent evt)
                {
                    this.destroy();
                });
            }, "ClickEventListenerDelayJob");

            // If the window is destroyed within the first 100 ms, myClickEventListener is still
            // null and unlisten is skipped.
            this.addDestroyHandler(delegate
            {
                if (this.myClickToContinueTextTween != null)
                {
                    TweenManager.removeTween(this.myClickToContinueTextTween);
                    myClickToContinueTextTween.destroy(false);
                }

                if (this.myClosedDelegate != null)
                {
                    this.myClosedDelegate();
                }

                if (this.myClickEventListener != null)
                {
                    this.myClickEventListener.unlisten();
                }
            }, null);
        }

        public void setText(string text)
        {
            if (this.myText != null)
            {
                this.myText.setText(text);
            }
        }
    }
}
