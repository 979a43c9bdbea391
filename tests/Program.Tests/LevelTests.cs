using Xunit;

namespace Program.Tests
{
    public class LevelTests
    {
        /// <summary>A new player's way to level 1: the main menu's Play opens the map, its first level button plays the level.</summary>
        private const string ToLevel = "frames 200\nclick CreatePlayer_button\nframes 30\nclick PlayButton\nframes 60\nclick PlayLevelButton1\nframes 200\n";

        [Fact]
        public void OnTheMapALevelPlayedToItsTaskWinsStars()
        {
            string[] screens = Host.run(ToLevel + "screen\nclick StartButton\nframes 60\nclick MA: tree\nframes 1500\nscreen\n").Split("window LevelStartWindow\n");
            Assert.Equal(2, screens.Length);
            // the start window tells the level and its task; the worker goes to the tree clicked, works and brings the wood
            Assert.Contains("    Title: Level 1\n", screens[1]);
            Assert.Contains("    TaskText0: Gather wood\n", screens[1]);
            string win = screens[1].Substring(screens[1].IndexOf("window LevelWinPopup\n"));
            Assert.Contains("    Star2\n", win);
            Assert.Contains("            taskCheckbox1\n", screens[1]);
        }

        [Fact]
        public void EscapeOpensThePauseMenuWhoseReplayAsksFirst()
        {
            string[] screens = Host.run(ToLevel + "click StartButton\nframes 60\nkey Escape\nframes 30\nclick ReplayButton\nframes 30\nscreen\n"
                + "click Action_button\nframes 200\nscreen\n").Split("window LevelStartWindow\n");
            Assert.Equal(2, screens.Length);
            Assert.Contains("window RescueTeamPauseWindow\n  gridground\n    BackButton\n    GuideButton\n    ReplayButton\n", screens[0]);
            Assert.Contains("window ConfirmationWindowMesh\n  gridground\n    FirstText: Restart the level?\n", screens[0]);
            // confirmed, the level starts again, the menu closed
            Assert.Contains("    Title: Level 1\n", screens[1]);
            Assert.DoesNotContain("RescueTeamPauseWindow", screens[1]);
        }

        [Fact]
        public void ALevelWhoseThermometerRunsOutFailsAndGoesBackToTheMap()
        {
            // started and left alone: the cold comes (the thermometer's 20 s) before the wood
            string[] screens = Host.run(ToLevel + "click StartButton\nframes 60\nclick LevelBorder\nframes 1300\nscreen\nclick Cancel_button\nframes 200\nscreen\n")
                .Split("window ConfirmationWindowMesh\n");
            Assert.Equal(2, screens.Length);
            Assert.StartsWith("  gridground\n    FirstText: The cold came before the wood.\n    SecondText: Restart the level?\n", screens[1]);
            Assert.Contains("\nwindow RescueTeamMapWindow\n", screens[1]);
        }

        [Fact]
        public void TheBaseRadialMenuStartsABoosterTheBoostersPanelShowsForItsTime()
        {
            string[] screens = Host.run(ToLevel + "click StartButton\nframes 60\nclick LevelBorder\nframes 30\nscreen\nclick MA: herobase\nframes 60\nscreen\n"
                + "click Button\nframes 60\nscreen\nframes 660\nscreen\n").Split("window LevelMainUIWindow\n");
            Assert.Equal(5, screens.Length);
            const string running = "  LevelBoostersPanel\n    gridground\n      ResourceComponent0\n        Icon\n        Amount: 1\n";
            Assert.DoesNotContain(running, screens[1]);
            // the base clicked opens its menu of one button; the booster pressed runs for its 10 s
            Assert.Contains("window LevelMenuPopup\n  gridground\n  MenuButtonComponent\n    gridground\n      Button\n", screens[2]);
            Assert.DoesNotContain("window LevelMenuPopup", screens[3]);
            Assert.Contains(running, screens[3]);
            Assert.DoesNotContain(running, screens[4]);
        }

        [Fact]
        public void TheFarmProducesACrateOfPartsCraftsAndACollectibleIsFound()
        {
            string[] screens = Host.run(ToLevel + "click StartButton\nframes 60\nclick LevelBorder\nframes 30\nclick MA: crate\nframes 600\nscreen\n"
                + "click OkButton\nframes 30\nclick MA: evidence\nframes 600\nscreen\n").Split("window LevelMainUIWindow\n");
            Assert.Equal(3, screens.Length);
            // the crate's three parts brought home make the bug radar; meanwhile the farm made food by itself
            Assert.Contains("window CraftCompleteWindow\n  gridground\n    three\n      TitleText: Bug radar crafted!\n", screens[1]);
            Assert.Matches("    resourceText1: [1-9]\n", screens[1]);
            Assert.DoesNotContain("window CraftCompleteWindow", screens[2]);
            Assert.Contains("window CollectibleFoundWindow\n  gridground\n    WindowTitleText: A rare find!\n    TitleText: It joins your collection.\n", screens[2]);
        }

        [Fact]
        public void TheMapKeepsALockedLevelAndItsPlayButtonPlaysTheLevelToPlay()
        {
            string[] screens = Host.run("frames 200\nclick CreatePlayer_button\nframes 30\nclick PlayButton\nframes 60\nclick PlayLevelButton2\nframes 200\nscreen\n"
                + "click PlayButton\nframes 200\nscreen\n").Split("window RescueTeamMapWindow\n");
            Assert.Equal(2, screens.Length);
            Assert.StartsWith("  gridground\n    backgroundContainer\n      PlayLevelButton1\n      PlayLevelButton2\n    TextBarMultiline\n    InfoText: Levels passed: 0 of 2\n", screens[1]);
            // level 2 is not open yet: its button did nothing; Play plays level 1
            Assert.Contains("window LevelStartWindow\n  gridground\n    Title: Level 1\n", screens[1]);
        }

        [Fact]
        public void ThePauseMenuGuideTellsTheLevelsWay()
        {
            string output = Host.run(ToLevel + "click StartButton\nframes 60\nkey Escape\nframes 30\nclick GuideButton\nframes 60\nscreen\n");
            Assert.Contains("window LevelGuideWindow\n  gridground\n    levelGuideLabel: Level 1 guide\n    secondTitleText: Level 1\n", output);
            Assert.Contains("            guide_txt: <b>1.</b>   Click the tree: the worker goes, cuts it and brings the wood home.\n<b>2.</b>", output);
        }
    }
}
