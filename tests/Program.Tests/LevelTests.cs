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
    }
}
