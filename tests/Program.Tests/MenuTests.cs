using System.IO;
using Xunit;

namespace Program.Tests
{
    public class MenuTests
    {
        private const string Boot = "frames 200\nclick CreatePlayer_button\nframes 30\n";

        [Fact]
        public void PlayerCreatedInTheChangePlayerWindowPlaysAndOnceDeletedGivesWayToTheFirst()
        {
            string[] screens = Host.run(Boot + "click ChangePlayerButton\nframes 30\nclick CreatePlayerButton\nframes 30\nclick UserNameInputField\n"
                + "key Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey B\nkey O\nkey B\n"
                + "click CreatePlayer_button\nframes 30\nscreen\nclick DeletePlayerButton\nframes 30\nscreen\nclick Action_button\nframes 30\nscreen\n"
                + "click DeletePlayerButton\nframes 30\nscreen\n").Split("window MainMenuWindow\n");
            Assert.Equal(5, screens.Length);
            // the new player is current, listed first
            Assert.Contains("    UserName: bob\n", screens[1]);
            Assert.Matches("PlayerName: bob\n(.|\n)*PlayerName: Player\n", screens[1]);
            Assert.Contains("window DeletePlayerWindow\n  gridground\n    FirstText: Delete this player?\n    SecondText: bob\n", screens[2]);
            Assert.Contains("    UserName: Player\n", screens[3]);
            Assert.DoesNotContain("bob", screens[3]);
            // the last player left is kept
            Assert.Contains("window InfoWindow\n  gridground\n    headText\n    infoText: The only player can't be deleted\n", screens[4]);
        }

        [Fact]
        public void MainMenuModeIsKeptAfterTheExitAskedForAndThePlayedModeOpensTheMap()
        {
            string data = Path.Combine(Path.GetTempPath(), "rescueteam-" + Path.GetRandomFileName());
            string[] screens = Host.run(Boot + "click ChangeGameplayModeButton0\nclick ExitButton\nframes 30\nscreen\nclick Cancel_button\nframes 10\nscreen\n"
                + "click ExitButton\nframes 30\nclick Action_button\nframes 10\nscreen\n", data).Split("window MainMenuWindow\n");
            // back from the first mode is the last; the game ends on yes
            Assert.Equal(3, screens.Length);
            Assert.Contains("    GameplayModeText: Relax\n", screens[1]);
            Assert.Contains("window ConfirmationWindowMesh\n  gridground\n    FirstText: Quit the game?\n", screens[1]);
            Assert.Contains("    ActionButtonText: Yes\n", screens[1]);
            Assert.DoesNotContain("ConfirmationWindowMesh", screens[2]);
            screens = Host.run("frames 200\nscreen\nclick ExpertModeButton\nframes 60\nscreen\n", data).Split("window MainMenuWindow\n");
            Assert.Equal(2, screens.Length);
            Assert.Contains("    GameplayModeText: Relax\n", screens[1]);
            Assert.Matches("window (RescueTeamMapWindow|UIWindowBriefing)\n", screens[1]);
        }

        [Fact]
        public void OptionsChosenAreSavedInThePlayersProfile()
        {
            string data = Path.Combine(Path.GetTempPath(), "rescueteam-" + Path.GetRandomFileName());
            string output = Host.run(Boot + "click OptionsButton\nframes 30\nscreen\nclick HintsCheckbox\nclick CursorCheckbox\nclick BackButton\nframes 10\n", data);
            Assert.Contains("window RescueTeamOptionsWindow\n", output);
            string profile = File.ReadAllText(Path.Combine(data, "Rescue Team", "Saves", "player_Player.txt"));
            Assert.Contains("\"CURRENT_HINT_CHECKBOX_STATE\": false", profile);
            Assert.Contains("\"SYSTEM_CURSOR\": true", profile);
        }

        [Fact]
        public void AuthorsWindowListsTheCreditsThenTheCopyright()
        {
            string output = Host.run(Boot + "click AuthorsButton\nframes 30\nscreen\n");
            Assert.Matches("window RescueTeamAuthorsWindow\n(.|\n)*lineText: Rescue Team\n(.|\n)*lineText: Thank you for playing!\n(.|\n)*lineText: © Rescue Team\n", output);
        }
    }
}
