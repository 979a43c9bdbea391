/*
 * Level info popup that shows a title and two text lines: how many times a level was played and,
 * in time mode, the best time. setTexts(int) fills these from profile counters keyed by mode and
 * level number, and the string overload sets all three directly. Showing is turned off while the
 * tutorial variable is positive and follows the gameplay pause state; both hooks are removed on
 * destroy.
 */
using System;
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
using UnityEngine;
using ni.utils.calc;
using Tweening;
using EditorEvents2;


namespace rescueteam.ui
{
    public class MapInfoPopup : InfoPopupBase
    {
        private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
        private static readonly Str str_TextStyle = Str.create("BrushtypeSemiboldBoldDarkBlue27");
        
        private static readonly Str LEVEL_NOT_AVAILABLE = Str.create("%level_not_available%");
        private static readonly Str LEVEL_PLAYED_TIMES = Str.create("%level_played_times%");
        private static readonly Str best_time_with_value = Str.create("%best_time_with_value%");

        /// <summary>
        /// Background texture path applied by initialize before base initialization.
        /// </summary>
        private readonly Str myBackTexture = Str.create("Textures/ui/level/messagebarbg2");
        
        private NITextContainer myPlayedTime;
        private NITextContainer myBestTime;

        public void setTexts(int levelNumber)
        {
            string mode = GameContext.gameMode().String;
            myTitleHolder.Text.setText("%level_number%", EELevelObject.getLevelTitle(levelNumber).ToString());
            myPlayedTime.Text.setText(string.Empty);
            myBestTime.Text.setText(string.Empty);

            string text = GameContext.locale.LocalizeKey(LEVEL_NOT_AVAILABLE);
            // A level is open if its number is at or below the first unpassed level, or if debug
            // and cheat modes are both on. With first unpassed level 5, level 5 gets counts and
            // level 6 shows only its title.
            if (levelNumber <= LogicHelper.getFirstNotPassedLevel() || GameSettings.DebugMode() && GameSettings.CheatMode())
            {
                // The counter key joins the mode, a fixed infix and the level number, for example
                // "relax_PLAY_TIMES_LEVEL_3".
                var playedTimesCount = GameContext.userProfile.getIntValue(mode + "_PLAY_TIMES_LEVEL_" + levelNumber.ToString());
                text = string.Format(GameContext.locale.LocalizeKey(LEVEL_PLAYED_TIMES), StringUtils.formatInt(playedTimesCount));

                myPlayedTime.Text.setText(text);
                if (GameContext.isTimeMode())
                {
                    // The stored best time is formatted with millisecondsToMMSSTimeString under
                    // the matching "_BEST_TIME_LEVEL_" key.
                    string t = string.Format(GameContext.locale.LocalizeKey(best_time_with_value), StringUtils.millisecondsToMMSSTimeString(GameContext.userProfile.getIntValue(mode + "_BEST_TIME_LEVEL_" + levelNumber.ToString())));
                    myBestTime.Text.setText(t);
                }
            }
        }

        /// <summary>
        /// Sets all three lines directly. Omitted lines default to empty, which clears any previous
        /// text.
        /// </summary>
        public void setTexts(string titleText, string firstText = "", string secondText = "")
        {
            myTitleHolder.Text.setText(titleText);
            myPlayedTime.Text.setText(firstText);
            myBestTime.Text.setText(secondText);
        }

        /// <summary>
        /// Builds two centered text containers with a 0.36 height step. The layout chains the
        /// played-time line to the title and the best-time line to the played-time line.
        /// </summary>
        protected override void createControls()
        {
            base.createControls();
            myTitleHolder.Text.setFontStyle(str_TitleTextStyle);
            

            myPlayedTime = createObject<NITextContainer>();
            myPlayedTime.name = "myDescriptorHolder";
            myPlayedTime.HeightStep = 0.36f;
            var playedTimeText = myPlayedTime.Text;
            playedTimeText.setAlignment(NITextAlignmentOptions.Center);
            playedTimeText.setFontStyle(str_TextStyle);
            playedTimeText.setTextAsIs(string.Empty);
            playedTimeText.drawGizmos(Color.green);
            myPlayedTime.initSize();

            myBestTime = createObject<NITextContainer>();
            myBestTime.name = "myBestTime";
            myBestTime.HeightStep = 0.36f;
            var bestTimeText = myBestTime.Text;
            bestTimeText.setAlignment(NITextAlignmentOptions.Center);
            bestTimeText.setFontStyle(str_TextStyle);
            bestTimeText.setTextAsIs(string.Empty);
            bestTimeText.drawGizmos(Color.green);
            myBestTime.initSize();

            myContent.addChild(myPlayedTime);
            myContent.addChild(myBestTime);
            myContent.addLayout(new CB(myPlayedTime, myTitleHolder, Anchor.TOP));
            myContent.addLayout(new CB(myBestTime, myPlayedTime, Anchor.TOP));
        }

        protected override void onCreated()
        {
            CalcVarBase tutorialVar = GameContext.logicManager.getVariable(SystemStrings.str_IsTutorialActive);
            // Showing is allowed only while the tutorial variable is 0 or below. The listener id
            // is kept for removal on destroy.
            ulong tutorialVarListenerId = tutorialVar.addValueListener((CalcVarBase calcVar, float oldValue, float newValue) => {
                myIsShowEnabled = TypeConvert.asFloat(newValue) <= 0;
            });
            // On pause changes, the popup is enabled only when gameplay is not paused, and it is
            // hidden immediately either way.
            listenEvents<GameplayPauseEvent>((evt =>
                {
                    enablePopup(!GameTime.IsGameplayPaused());
                    hidePopup(true);
                })); 
            addDestroyHandler(() =>
            {
                tutorialVar.removeValueListener(tutorialVarListenerId);
                cleanUp();
            });
            // The base handler runs after these hooks are registered.
            base.onCreated();
        }

        public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            initBackInfo(myBackTexture);
            base.initialize(showTimeout, hideTimeout, showTweenDuration);
        }
    }
}
