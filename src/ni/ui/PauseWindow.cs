using ni.events;
using ni.game.logic;
using ni.manuscript;
using Tweening;

namespace ni.ui
{
    /// <summary>
    ///     The pause menu, opened over a level and kept for it: while it shows the gameplay is paused, and its
    ///     back button resumes. PauseWindowEvent tells when it opens and closes.
    /// </summary>
    public class PauseWindow : UIWindowBase
    {
        protected override void onShow()
        {
            base.onShow();
            GameTime.SetPausedByPauseWindow(true);
            GameContext.eventRouter.fireEvent(new PauseWindowEvent(true));
        }

        /// <summary>Resumes the gameplay, and the tutorial scripts if they ran when the menu opened.</summary>
        protected override void onHide()
        {
            base.onHide();
            GameTime.SetPausedByPauseWindow(false);
            if (OptionsWindow.lastTutorialScriptsState)
            {
                ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, true);
            }
            GameContext.eventRouter.fireEvent(new PauseWindowEvent(false));
        }

        protected override void processBackButtonPress(string buttonAction)
        {
            hideNow();
        }
    }
}
