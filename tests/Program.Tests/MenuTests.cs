/*
 * Drives the game's menus end to end through Host.run and checks the printed text. Host.run takes
 * lines such as "frames n", "click name", "key", "drag" and "screen". Each "screen" prints the
 * open windows, so splitting on "window MainMenuWindow\n" yields the text before the first
 * main-menu print and then one piece per print that includes it. Passing a data folder lets a
 * later run read the profile files the earlier one saved under "Rescue Team/Saves". The last test
 * skips the host and checks frame-listener counts directly.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using ni.animation;
using ni.utils.str;
using rescueteam;
using Tweening;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Shared opening: waits 200 frames, clicks CreatePlayer_button, then waits 30 frames.
        /// </summary>
        private const string Boot = "frames 200\nclick CreatePlayer_button\nframes 30\n";

        [Fact]
        public void PlayerCreatedInTheChangePlayerWindowPlaysAndOnceDeletedGivesWayToTheFirst()
        {
            // The Backspaces clear the name field before B, O, B are typed; the asserts read the
            // result as "bob".
            string[] screens = Host.run(Boot + "click ChangePlayerButton\nframes 30\nclick CreatePlayerButton\nframes 30\nclick UserNameInputField\n"
                + "key Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey B\nkey O\nkey B\n"
                + "click CreatePlayer_button\nframes 30\nscreen\nclick PlayerButton#2\nclick SelectPlayerButton\nframes 30\nclick ChangeGameplayModeButton0\nscreen\n"
                + "click ChangePlayerButton\nframes 30\nclick PlayerButton#2\nclick SelectPlayerButton\nframes 30\nscreen\n"
                + "click ChangePlayerButton\nframes 30\nclick DeletePlayerButton\nframes 30\nscreen\nclick Action_button\nframes 30\nscreen\n"
                + "click DeletePlayerButton\nframes 30\nscreen\n").Split("window MainMenuWindow\n");
            // Six screen commands plus the leading piece give seven pieces.
            Assert.Equal(7, screens.Length);
            // the new player is current, listed first
            Assert.Contains("    UserName: bob\n", screens[1]);
            // (.|\n)* spans lines, so bob's entry must appear before Player's in the list.
            Assert.Matches("PlayerName: bob\n(.|\n)*PlayerName: Player\n", screens[1]);
            // the second of the list made current, each player keeps its own mode
            Assert.Contains("    UserName: Player\n", screens[2]);
            Assert.Contains("    GameplayModeText: Relax\n", screens[2]);
            Assert.Contains("    UserName: bob\n", screens[3]);
            Assert.Contains("    GameplayModeText: Newbie\n", screens[3]);
            // The delete confirmation names the current player, bob.
            Assert.Contains("window DeletePlayerWindow\n  gridground\n    FirstText: Delete this player?\n    SecondText: bob\n", screens[4]);
            Assert.Contains("    UserName: Player\n", screens[5]);
            Assert.Contains("    GameplayModeText: Relax\n", screens[5]);
            // After Action_button confirms the deletion, bob is gone from the whole print.
            Assert.DoesNotContain("bob", screens[5]);
            // the last player left is kept
            Assert.Contains("window InfoWindow\n  gridground\n    headText\n    infoText: The only player can't be deleted\n", screens[6]);
        }

        [Fact]
        public void MainMenuModeIsKeptAfterTheExitAskedForAndThePlayedModeOpensTheMap()
        {
            // Random folder name, so each test gets its own fresh profile data.
            string data = Path.Combine(Path.GetTempPath(), "rescueteam-" + Path.GetRandomFileName());
            string[] screens = Host.run(Boot + "click ChangeGameplayModeButton0\nclick ExitButton\nframes 30\nscreen\nclick Cancel_button\nframes 10\nscreen\n"
                + "click ExitButton\nframes 30\nclick Action_button\nframes 10\nscreen\n", data).Split("window MainMenuWindow\n");
            // back from the first mode is the last; the game ends on yes
            Assert.Equal(3, screens.Length);
            Assert.Contains("    GameplayModeText: Relax\n", screens[1]);
            Assert.Contains("window ConfirmationWindowMesh\n  gridground\n    FirstText: Quit the game?\n", screens[1]);
            Assert.Contains("    ActionButtonText: Yes\n", screens[1]);
            // Cancel closes the dialog. The third screen, after Yes, adds no main-menu section,
            // which is why there are only three pieces.
            Assert.DoesNotContain("ConfirmationWindowMesh", screens[2]);
            // A second run on the same folder starts without Boot and still shows Relax, chosen in
            // the first run; ExpertModeButton then leads to the map or a briefing.
            screens = Host.run("frames 200\nscreen\nclick ExpertModeButton\nframes 60\nscreen\n", data).Split("window MainMenuWindow\n");
            Assert.Equal(2, screens.Length);
            Assert.Contains("    GameplayModeText: Relax\n", screens[1]);
            Assert.Matches("window (RescueTeamMapWindow|UIWindowBriefing)\n", screens[1]);
        }

        [Fact]
        public void OptionsChosenAreSavedInThePlayersProfileAndKeptAfterARestart()
        {
            string data = Path.Combine(Path.GetTempPath(), "rescueteam-" + Path.GetRandomFileName());
            // Opens options, drags ControlButton 60 units left and leaves with Back; reused in the
            // restart run.
            const string volumeDragged = "click OptionsButton\nframes 30\ndrag ControlButton -60 0\nclick BackButton\nframes 10\n";
            string output = Host.run(Boot + "click OptionsButton\nframes 30\nscreen\nclick HintsCheckbox\nclick CursorCheckbox\ndrag ControlButton -60 0\n"
                + "click FullscreenCheckbox\nframes 10\nscreen\nclick BackButton\nframes 10\n" + volumeDragged, data);
            string profile = File.ReadAllText(Path.Combine(data, "Rescue Team", "Saves", "player_Player.txt"));
            Assert.Contains("\"CURRENT_HINT_CHECKBOX_STATE\": false", profile);
            Assert.Contains("\"SYSTEM_CURSOR\": true", profile);
            // Captures the digits after "VOLUME": and parses them with the invariant culture so
            // the dot reads as a decimal point in any locale.
            float volume = float.Parse(Regex.Match(profile, "\"VOLUME\": ([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
            // the options window shows the hints on and the screen windowed; full screen ticked is applied
            string[] screens = output.Split("window RescueTeamOptionsWindow\n");
            Assert.Contains("    FullscreenCheckbox\n    HintsCheckbox: ticked\n    CursorCheckbox\n", screens[1]);
            Assert.Contains("screen 1745x981 windowed\n", screens[1]);
            // Each checkbox is flipped from its state in screens[1], and the screen size and mode
            // change with full screen.
            Assert.Contains("    FullscreenCheckbox: ticked\n    HintsCheckbox\n    CursorCheckbox: ticked\n", screens[2]);
            Assert.Contains("screen 1920x1080 full screen\n", screens[2]);
            // the slider opens where it was left: the same drag, once more, lowers the volume again, after the options are reopened
            // (a slider back at full would end at 0.8) and after a restart, where the box is ticked and the screen full
            output = Host.run("frames 200\n" + volumeDragged + "click OptionsButton\nframes 30\nscreen\n", data);
            profile = File.ReadAllText(Path.Combine(data, "Rescue Team", "Saves", "player_Player.txt"));
            // The folder is removed only after the restarted run's profile has been read.
            Directory.Delete(data, true);
            float kept = float.Parse(Regex.Match(profile, "\"VOLUME\": ([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
            // One drag leaves the volume between 0.1 and 0.7. The second run must lower it by at
            // least 0.1 more, which holds only if the slider starts from the saved value.
            Assert.InRange(volume, 0.1f, 0.7f);
            Assert.InRange(kept, 0f, volume - 0.1f);
            Assert.Contains("    FullscreenCheckbox: ticked\n", output);
            Assert.Contains("screen 1920x1080 full screen\n", output);
        }

        [Fact]
        public void AuthorsWindowListsTheCreditsThenTheCopyright()
        {
            string output = Host.run(Boot + "click AuthorsButton\nframes 30\nscreen\n");
            Assert.Matches("window RescueTeamAuthorsWindow\n(.|\n)*lineText: Rescue Team\n(.|\n)*lineText: Thank you for playing!\n(.|\n)*lineText: © Rescue Team\n", output);
        }

        [Fact]
        public void AuthorsWindowScrollsByAFrameListenerThatGoesWithIt()
        {
            // Without the host, the registries, locale and a tagged main camera are set up here so
            // the window can open.
            AnimatorRegistry.loadRegistry();
            AnimatorRegistry.loadObjectsData();
            GameContext.locale.LoadLocale(Str.create("en"));
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            // Baseline count, so listeners registered elsewhere don't affect the check.
            int before = GameContext.jobProcessor.GetFrameListenerCount();
            var opened = new List<int>();
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    // Each pass opens the window, lets one Update register its listener and
                    // records the increase, then destroys it and runs Update again.
                    var window = RescueTeamBootManager.openAuthorsWindow();
                    GameContext.jobProcessor.Update();
                    opened.Add(GameContext.jobProcessor.GetFrameListenerCount() - before);
                    window.destroy();
                    GameContext.jobProcessor.Update();
                }
            }
            finally
            {
                // Runs whether or not the loop throws, so the camera object does not outlive the
                // test.
                UnityEngine.Object.DestroyImmediate(camera);
            }
            // Exactly one extra listener on each opening, with none left from the first:
            // destroying the window removes its listener, and the count returns to the baseline.
            Assert.Equal(new[] { 1, 1 }, opened);
            Assert.Equal(before, GameContext.jobProcessor.GetFrameListenerCount());
        }
    }
}
