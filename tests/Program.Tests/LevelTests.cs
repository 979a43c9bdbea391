using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Each test gives Host.run a script of lines (frames, click, hover, key, drag, screen) and
    /// checks the window trees that each screen line prints.
    /// </summary>
    public class LevelTests
    {
        /// <summary>Level 1's start dialog, two frames, each clicked on.</summary>
        internal const string PastDialog = "click BackScreen\nframes 60\nclick BackScreen\nframes 60\n";

        /// <summary>A new player's way to level 1: the main menu's Play opens the map, its first level button plays the level, past the dialog.</summary>
        internal const string ToLevel = "frames 200\nclick CreatePlayer_button\nframes 30\nclick PlayButton\nframes 60\nclick PlayLevelButton1\nframes 200\n" + PastDialog;

        [Fact]
        public void OnTheMapALevelPlayedToItsTaskShowsItsDialogTutorialBoxesAndAfterwordComicsAtAClickAndWinsStars()
        {
            // The order of the screen lines fixes every index below: a part of the split output
            // starts at each level window.
            string output = Host.run("frames 200\nclick CreatePlayer_button\nframes 30\nclick PlayButton\nframes 60\nclick PlayLevelButton1\nframes 200\nscreen\n"
                + "click BackScreen\nframes 60\nscreen\nclick BackScreen\nframes 60\nscreen\n"
                + "click StartButton\nframes 60\nclick LevelBorder\nframes 60\nscreen\nclick LevelBorder\nframes 60\nscreen\n"
                + "click MA: tree\nframes 600\nscreen\nclick NextComicsButton\nframes 30\nscreen\nclick NextComicsButton\nframes 60\nscreen\n"
                + "click NextButton\nframes 300\nclick PlayLevelButton2\nframes 60\nscreen\nframes 400\nscreen\nclick StartButton\nframes 60\nclick LevelBorder\nframes 60\nscreen\n"
                + "frames 150\nscreen\nclick BonusButton1\nframes 90\nscreen\nframes 210\nclick BonusButton1\nframes 360\nscreen\nclick MA: tree\nframes 60\nscreen\n");
            int briefing = output.IndexOf("window UIWindowBriefing\n");
            // Split at the first briefing. The ninth screen, on level 2's briefing, holds no level
            // window, so the eight level 1 screens lie before it and level 2's after it.
            string[] screens = output.Substring(0, briefing).Split("window LevelMainUIWindow\n");
            // Nine parts: the text before the first level window, then screens 1 to 8, so
            // screens[k] is the k-th screen.
            Assert.Equal(9, screens.Length);
            // the dialog before the level: the left character speaks, then (a click) the right one; a click more ends it
            Assert.Contains("window RescueTeamDialogWindow\n  gridground\n    BackScreen\n    Character0\n    TextBoxLeftContainer\n      TextBoxLeft\n"
                + "      DialogTextLeft: The storm broke the road. We need wood, Player!\n", screens[1]);
            Assert.Contains("window RescueTeamDialogWindow\n  gridground\n    BackScreen\n    Character1\n", screens[2]);
            Assert.Contains("      DialogTextRight: Leave it to us: the worker is ready.\n", screens[2]);
            Assert.DoesNotContain("RescueTeamDialogWindow", screens[3]);
            // the start window tells the level and its task
            Assert.Contains("window LevelStartWindow\n  gridground\n    Title: Level 1\n", screens[3]);
            Assert.Contains("    TaskText0: Gather wood\n", screens[3]);
            // the level played, its tutorial starts: a face box waits for a click, the next box takes its place
            Assert.Contains("window FaceTutorialPopup\n  gridground\n    text: Click the tree: a worker goes to cut it.\n", screens[4]);
            Assert.Contains("window FaceTutorialPopup\n  gridground\n    text: The wood goes to the rescue base.\n", screens[5]);
            Assert.DoesNotContain("Click the tree", screens[5]);
            // the worker goes to the tree clicked, works and brings the wood: the task is done, the level won; its afterword comics tells what follows, a frame at each Next; then the win popup
            Assert.Contains("window ComicsWindow\n  gridground\n    BackScreen\n    ComicsText: The wood is home: the base keeps warm tonight.\n", screens[6]);
            Assert.Contains("            taskCheckbox1\n", screens[6]);
            Assert.DoesNotContain("LevelWinPopup", screens[6]);
            Assert.Contains("    ComicsText: But the river is rising...\n", screens[7]);
            Assert.DoesNotContain("ComicsWindow", screens[8]);
            // Star2 is looked for only from the win popup on, so a Star2 elsewhere in the screen
            // does not count.
            Assert.Contains("    Star2\n", screens[8].Substring(screens[8].IndexOf("window LevelWinPopup\n")));

            // Next goes to the map, whose level 2 opens with its briefing (a comics of its own), then the level
            string[] next = output.Substring(briefing).Split("window LevelMainUIWindow\n");
            // Seven parts: the briefing screen, then six level 2 screens, so next[k] is the k-th
            // screen after the briefing.
            Assert.Equal(7, next.Length);
            Assert.Contains("window ComicsWindow\n  gridground\n    BackScreen\n    ComicsText: Two trees fell across the road: bring both home.\n", next[0]);
            Assert.Contains("window LevelStartWindow\n  gridground\n    Title: Level 2\n", next[1]);
            // its HUD booster button is dark until the 3 s its start value gives are played, then a click starts the booster for its 10 s:
            // the button goes dark, the booster shows active with its time counting down, the logs lying on the level come home as wood
            const string running = "  LevelBoostersPanel\n    gridground\n      ResourceComponent0\n        Icon\n        Amount: 1\n";
            Assert.Contains("        BonusButtonDark1\n", next[2]);
            Assert.DoesNotContain("        BonusButton1\n", next[2]);
            Assert.Contains("        BonusButton1\n", next[3]);
            Assert.DoesNotContain(running, next[3]);
            Assert.Contains(running, next[4]);
            Assert.Contains("        BonusButtonDark1\n        BonusActive1\n        BonusTimerBack1\n          TimerText1: 9\n", next[4]);
            Assert.Contains("        Text: The scattered resources gathered at once\n", next[4]);
            Assert.Contains("      resourceText0: 1\n", next[4]);
            // a second click is refused: the booster ends in its 10 s, and its button stays dark
            Assert.DoesNotContain(running, next[5]);
            Assert.Contains("        BonusButtonDark1\n      BonusMultilineProgress1\n", next[5]);
            // a tree hovered and clicked (its selector no longer one destroyed with level 1) sends the worker
            Assert.Contains("      workers: 0|1\n", next[6]);
        }

        [Fact]
        public void EscapeOpensThePauseMenuWhoseReplayAsksFirstAndWhoseGuideTellsTheLevelsWay()
        {
            // ReplayButton only asks; Action_button confirms. The replayed level opens with its
            // dialog again, hence PastDialog before the next screen.
            string[] screens = Host.run(ToLevel + "click StartButton\nframes 60\nkey Escape\nframes 30\nclick ReplayButton\nframes 30\nscreen\n"
                + "click Action_button\nframes 200\n" + PastDialog + "screen\nclick StartButton\nframes 60\nkey Escape\nframes 30\nclick GuideButton\nframes 60\nscreen\n"
                + "key Escape\nframes 30\nscreen\n").Split("window LevelMainUIWindow\n");
            // Five parts: the text before the level, then four screens, each with the level window
            // up under the pause menu or guide.
            Assert.Equal(5, screens.Length);
            Assert.Contains("window RescueTeamPauseWindow\n  gridground\n    BackButton\n    GuideButton\n    ReplayButton\n", screens[1]);
            Assert.Contains("window ConfirmationWindowMesh\n  gridground\n    FirstText: Restart the level?\n", screens[1]);
            // confirmed, the level starts again, the menu closed
            Assert.Contains("window LevelStartWindow\n  gridground\n    Title: Level 1\n", screens[2]);
            Assert.DoesNotContain("RescueTeamPauseWindow", screens[2]);
            Assert.Contains("window LevelGuideWindow\n  gridground\n    levelGuideLabel: Level 1 guide\n    secondTitleText: Level 1\n", screens[3]);
            Assert.Contains("            guide_txt: <b>1.</b>   Click the tree: the worker goes, cuts it and brings the wood home.\n<b>2.</b>", screens[3]);
            // Escape closes the guide, the window on top, and leaves the menu
            Assert.DoesNotContain("LevelGuideWindow", screens[4]);
            Assert.Contains("window RescueTeamPauseWindow\n", screens[4]);
        }

        [Fact]
        public void ALevelLeftAloneRunsItsTriggerOnTheFirstFoodThenItsThermometerRunsOutFailsAndGoesBackToTheMap()
        {
            // started and left alone: the farm makes a food every 5 s; the level's trigger on the first fires the farm's chain:
            // an effect, 2 s, two food more; the cold comes (the thermometer's 20 s) before the wood
            string[] screens = Host.run(ToLevel + "click StartButton\nframes 60\nclick LevelBorder\nframes 390\nscreen\nframes 150\nscreen\nframes 760\n"
                + "screen\nclick Cancel_button\nframes 200\nscreen\n").Split("window ConfirmationWindowMesh\n");
            // The split is at the fail confirmation. Two parts mean it shows in one screen only,
            // and the last screen, after Cancel, falls into screens[1] with the map.
            Assert.Equal(2, screens.Length);
            // A status panel starts each of the first two screens: food[1] is the first, food[2]
            // the second.
            string[] food = screens[0].Split("window LevelStatusPanel\n");
            // 1 at the first screen is the farm's first food; 3 at the second is that food plus
            // the two the trigger's chain adds.
            Assert.Contains("    resourceText1: 1\n", food[1]);
            Assert.Contains("    resourceText1: 3\n", food[2]);
            // StartsWith pins the confirmation's own texts right after its window line.
            Assert.StartsWith("  gridground\n    FirstText: The cold came before the wood.\n    SecondText: Restart the level?\n", screens[1]);
            Assert.Contains("\nwindow RescueTeamMapWindow\n", screens[1]);
        }

        [Fact]
        public void TheBaseRadialMenuStartsABoosterTheBoostersPanelShowsForItsTime()
        {
            string[] screens = Host.run(ToLevel + "click StartButton\nframes 60\nclick LevelBorder\nframes 30\nscreen\nclick MA: herobase\nframes 60\nscreen\n"
                + "click Button\nframes 60\nscreen\nclick MA: herobase\nframes 60\nscreen\nframes 600\nscreen\nclick MA: herobase\nframes 60\nscreen\n").Split("window LevelMainUIWindow\n");
            // Seven parts: the text before the level, then six screens, all inside the level.
            Assert.Equal(7, screens.Length);
            const string running = "  LevelBoostersPanel\n    gridground\n      ResourceComponent0\n        Icon\n        Amount: 1\n";
            Assert.DoesNotContain(running, screens[1]);
            // the base clicked opens its menu of one button; the booster pressed runs for its 10 s
            Assert.Contains("window LevelMenuPopup\n  gridground\n  MenuButtonComponent\n    gridground\n      Button\n", screens[2]);
            Assert.DoesNotContain("window LevelMenuPopup", screens[3]);
            Assert.Contains(running, screens[3]);
            // while it runs the base offers it no more (started again, its first end would end both); when it ends, again
            Assert.DoesNotContain("window LevelMenuPopup", screens[4]);
            Assert.Contains(running, screens[4]);
            Assert.DoesNotContain(running, screens[5]);
            Assert.Contains("window LevelMenuPopup\n  gridground\n  MenuButtonComponent\n    gridground\n      Button\n", screens[6]);
        }

        [Fact]
        public void TheFarmProducesACrateOfPartsCraftsAndACollectibleIsFound()
        {
            string[] screens = Host.run(ToLevel + "click StartButton\nframes 60\nclick LevelBorder\nframes 30\nclick MA: crate\nframes 600\nscreen\n"
                + "click OkButton\nframes 30\nclick MA: evidence\nframes 600\nscreen\n").Split("window LevelMainUIWindow\n");
            Assert.Equal(3, screens.Length);
            // the crate's three parts brought home make the bug radar; meanwhile the farm made food by itself
            Assert.Contains("window CraftCompleteWindow\n  gridground\n    three\n      TitleText: Bug radar crafted!\n", screens[1]);
            // The food made meanwhile depends on the frames played, so any single digit from 1
            // passes.
            Assert.Matches("    resourceText1: [1-9]\n", screens[1]);
            Assert.DoesNotContain("window CraftCompleteWindow", screens[2]);
            Assert.Contains("window CollectibleFoundWindow\n  gridground\n    WindowTitleText: A rare find!\n    TitleText: It joins your collection.\n", screens[2]);
        }

        [Fact]
        public void TheMapKeepsALockedLevelTellsOfALevelHoveredAndItsPlayButtonPlaysTheLevelToPlay()
        {
            string[] screens = Host.run("frames 200\nclick CreatePlayer_button\nframes 30\nclick PlayButton\nframes 60\nclick PlayLevelButton2\nframes 200\n"
                + "hover PlayLevelButton1\nframes 60\nscreen\nclick PlayButton\nframes 200\n" + PastDialog + "screen\n").Split("window RescueTeamMapWindow\n");
            // Two parts: only the hover screen shows the map, and the last screen's start window
            // falls into screens[1] too.
            Assert.Equal(2, screens.Length);
            // 0 of 2: a new player has passed no level.
            Assert.StartsWith("  gridground\n    backgroundContainer\n      PlayLevelButton1\n      PlayLevelButton2\n    TextBarMultiline\n    InfoText: Levels passed: 0 of 2\n", screens[1]);
            // level 1 hovered: its popup tells its number, how often it was played and its best time
            Assert.Contains("      myTitleHolder\n        Text: Level 1\n      myDescriptorHolder\n        Text: Played: 0\n      myBestTime\n        Text: Best time: 00:00\n", screens[1]);
            // level 2 is not open yet: its button did nothing; Play plays level 1
            Assert.Contains("window LevelStartWindow\n  gridground\n    Title: Level 1\n", screens[1]);
        }
    }
}
