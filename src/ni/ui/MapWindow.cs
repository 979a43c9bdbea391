using ni.game.based.ui;
using ni.game.logic;
using ni.utils.str;
using Tweening;

namespace ni.ui
{
    /// <summary>
    ///     A level map: the buttons named PlayLevelButtonN show the open or the locked icon, and an open one
    ///     plays its level (once: the map's buttons lock while the level loads).
    /// </summary>
    public abstract class MapWindow : UIWindowBase
    {
        private const string LEVEL_BUTTON_PREFIX = "PlayLevelButton";

        protected int myLevelToPlay;
        protected bool myIsPlayButtonPressed;

        protected abstract Str mapIconOpen { get; }

        protected abstract Str mapIconLocked { get; }

        protected override void onCreated()
        {
            base.onCreated();
            myLevelToPlay = LogicHelper.getLevelToPlay();
        }

        /// <summary>A level is open once the levels before it are passed (all of them are in cheat mode).</summary>
        protected virtual void setLevelButtonState(NIButtonMesh b)
        {
            int levelNum;
            int.TryParse(b.name.Substring(LEVEL_BUTTON_PREFIX.Length), out levelNum);
            bool isOpen = (GameSettings.DebugMode() && GameSettings.CheatMode()) || levelNum <= LogicHelper.getFirstNotPassedLevel()
                          || levelNum == myLevelToPlay;
            b.setMesh(isOpen ? mapIconOpen : mapIconLocked);
            b.setEnabled(isOpen);
            b.addListener(btn => {
                if (!myIsPlayButtonPressed) {
                    myIsPlayButtonPressed = true;
                    lockAllButtons();
                    GameContext.getApp().playLevel(levelNum.ToString());
                }
            });
        }

        protected void lockAllButtons()
        {
            forEachChildren<NIButtonMesh>(button => {
                button.setEnabled(false);
                return true;
            }, true);
        }
    }
}
