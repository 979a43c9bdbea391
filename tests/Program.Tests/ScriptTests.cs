using Xunit;

namespace Program.Tests
{
    public class ScriptTests
    {
        [Fact]
        public void Level1sStartDialogAndTutorialBoxesShowAndAdvanceAtAClick()
        {
            string[] screens = Host.run("frames 200\nclick CreatePlayer_button\nframes 30\nclick PlayButton\nframes 60\nclick PlayLevelButton1\nframes 200\nscreen\n"
                + "click BackScreen\nframes 60\nscreen\nclick BackScreen\nframes 60\nscreen\n"
                + "click StartButton\nframes 60\nclick LevelBorder\nframes 60\nscreen\nclick LevelBorder\nframes 60\nscreen\n").Split("window LevelMainUIWindow\n");
            Assert.Equal(6, screens.Length);
            // the dialog before the level: the left character speaks, then (a click) the right one; a click more ends it
            Assert.Contains("window RescueTeamDialogWindow\n  gridground\n    BackScreen\n    Character0\n    TextBoxLeftContainer\n      TextBoxLeft\n"
                + "      DialogTextLeft: The storm broke the road. We need wood, Player!\n", screens[1]);
            Assert.Contains("window RescueTeamDialogWindow\n  gridground\n    BackScreen\n    Character1\n", screens[2]);
            Assert.Contains("      DialogTextRight: Leave it to us: the worker is ready.\n", screens[2]);
            Assert.DoesNotContain("RescueTeamDialogWindow", screens[3]);
            Assert.Contains("window LevelStartWindow\n", screens[3]);
            // the level played, its tutorial starts: a face box waits for a click, the next box takes its place
            Assert.Contains("window FaceTutorialPopup\n  gridground\n    text: Click the tree: a worker goes to cut it.\n", screens[4]);
            Assert.Contains("window FaceTutorialPopup\n  gridground\n    text: The wood goes to the rescue base.\n", screens[5]);
            Assert.DoesNotContain("Click the tree", screens[5]);
        }

        [Fact]
        public void Level1sTriggerOnTheFirstFoodRunsTheFarmsActionChain()
        {
            // the farm makes a food every 5 s; the level's trigger on the first fires the farm's chain: an effect, 2 s, two food more
            string[] screens = Host.run(LevelTests.ToLevel + "click StartButton\nframes 60\nclick LevelBorder\nframes 390\nscreen\nframes 150\nscreen\n")
                .Split("window LevelStatusPanel\n");
            Assert.Equal(3, screens.Length);
            Assert.Contains("    resourceText1: 1\n", screens[1]);
            Assert.Contains("    resourceText1: 3\n", screens[2]);
        }
    }
}
