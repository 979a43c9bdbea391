using Xunit;

namespace Program.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootRunsToTheMainMenuWhereANewPlayerIsNamed()
        {
            // Split gives the text before the first dump and one piece per dump. Three pieces
            // means the main menu is in both dumps.
            string[] screens = Host.run("frames 200\nscreen\nclick CreatePlayer_button\nframes 30\nscreen\n").Split("window MainMenuWindow\n");
            Assert.Equal(3, screens.Length);
            foreach (string button in new[] { "PlayButton", "NewbieModeButton", "ExpertModeButton", "RelaxModeButton", "OptionsButton", "ExitButton" })
                Assert.Contains("    " + button + "\n", screens[1]);
            // a fresh profile has no player: the game asks for a name, offering its own, which the click takes
            Assert.Contains("window CreatePlayerWindow", screens[1]);
            Assert.Contains("      Text: Player\n", screens[1]);
            Assert.Contains("    UserName: Player\n", screens[2]);
            Assert.DoesNotContain("CreatePlayerWindow", screens[2]);
        }
    }
}
