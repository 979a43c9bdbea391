/*
 * Authors window whose only change is placing its back button at the left-bottom position through
 * RescueTeamUIHelper.
 */
using C = ni.game;
using CE = ni.events;
using ni.utils.math;
using ni.utils.str;
using ni.game.tutorial;
using ni.game.gameresources.events;
using ni.game.gameresources;
using ni.game.logic;
using ni.game.based;
using ni.utils;
using ni.game.based.ui;
using ni.ui;
using ni.ui.alignment;
using ni.game.based.text;
using ni.utils.json;
using ni.camera;
using ni.animation.mesh;


namespace rescueteam.ui
{
    public class RescueTeamAuthorsWindow : AuthorsWindow
    {
        protected override void setBackButtonPosition()
        {
            RescueTeamUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
        }
    }
}
