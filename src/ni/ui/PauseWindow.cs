using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.manuscript;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    /// <summary>
    ///     The pause menu, opened over a level and kept for it: while it shows the gameplay is paused, and its
    ///     back button resumes; it closes when the level is left (replayed, or for the map or the menu). Escape opens
    ///     it over a level being played (as the application asks) and closes it again, or first the window opened over
    ///     it (its guide, its replay question). PauseWindowEvent tells when it opens and closes.
    /// </summary>
    public class PauseWindow : UIWindowBase
    {
        protected override void onCreated()
        {
            base.onCreated();
            listenEvents<KeyDownEvent>(evt =>
            {
                if (evt.myKeyCode != KeyCode.Escape)
                {
                    return;
                }
                if (isActive())
                {
                    BaseObject top = GameContext.windowManager.getLayer(getWindowType()).getWindowOnTop();
                    if (top != this)
                    {
                        top.destroy();
                    }
                    else
                    {
                        hideNow();
                    }
                }
                else if (LevelManager.InLevel && !GameContext.isEditorMode() && !LevelObject.getLevelObject().isCompleted())
                {
                    GameContext.getApp().openPauseMenu();
                }
            });
            listenEvents<LevelUnLoadedEvent>(evt =>
            {
                if (isActive())
                {
                    hideNow();
                }
            });
        }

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
