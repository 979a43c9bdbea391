/*
 * Adds a guide button to the pause window that opens the level guide for the current level number.
 * When no level object exists, the click does nothing.
 */
using ni.ui;
using ni.game.based;
using ni.game.based.ui;
using rescueteam.ui.extra;

namespace rescueteam.ui
{
    public class RescueTeamPauseWindow : PauseWindow
    {
        private NIButtonMesh myGuideButton;

        protected override void onCreated()
        {
            base.onCreated();

            myGuideButton = getChildByName<NIButtonMesh>("GuideButton");
            if (myGuideButton != null) {
                myGuideButton.addListener(evt => {
                    LevelObject levelObject = LevelObject.getLevelObject();
                    if (levelObject != null) {
                        rescueteam.ui.extra.LevelGuideWindow.openWindow(true).setup(levelObject.getLevelNum());
                    }
                });
            }
        }
    }
}
