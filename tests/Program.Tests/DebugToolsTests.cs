/*
 * End-to-end tests of the debug tools through Host.run, which plays a script of frames, clicks,
 * keys and screen dumps. One test uses the shipped config to show that the player's keys do
 * nothing. The others run in a copy made by developerCopy, with sysConfig switches turned on. Each
 * test splits the output on a window line that repeats in its dumps, so piece 1 is the first
 * screen, piece 2 the next, and so on.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    public class DebugToolsTests
    {
        /// <summary>
        /// Boot, create the default player, then let the main menu settle.
        /// </summary>
        private const string NewPlayer = "frames 200\nclick CreatePlayer_button\nframes 30\n";
        /// <summary>A new player's way into level 1, started (the level waits for a first click: the rescue base).</summary>
        private const string InLevel = NewPlayer + "click PlayButton\nframes 60\nclick PlayLevelButton1\nframes 200\n" + LevelTests.PastDialog + "click StartButton\nframes 60\n";

        /// <summary>
        ///     The developer's copy of the game's data, with the switches of Config/sysConfig set as the developer sets them
        ///     for a debug build (the shipped file keeps them off); the host runs there.
        /// </summary>
        internal static string developerCopy(params (string key, string value)[] switches)
        {
            // A random name gives each call its own folder.
            string folder = Path.Combine(Path.GetTempPath(), "rescueteam-dev-" + Path.GetRandomFileName());
            // The paths stay relative to the working directory, so the copy keeps the same Assets
            // layout under folder.
            foreach (string file in Directory.GetFiles("Assets", "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
                File.Copy(file, Path.Combine(folder, file));
            }
            string config = Path.Combine(folder, "Assets/Resources/Common/Config/sysConfig.txt");
            string text = File.ReadAllText(config);
            foreach ((string key, string value) in switches)
            {
                // The key must be present before the replace, so a wrong switch name fails here
                // instead of changing nothing.
                Assert.Matches("\"" + key + "\": ", text);
                // Replaces the value up to the next comma or whitespace: "DebugMode": false,
                // becomes "DebugMode": true,.
                text = Regex.Replace(text, "\"" + key + "\": [^,\\s]+", "\"" + key + "\": " + value);
            }
            // UTF8Encoding(true) writes the file with a byte order mark.
            File.WriteAllText(config, text, new UTF8Encoding(true));
            return folder;
        }

        [Fact]
        public void ThePlayersKeysReachNoDebugTool()
        {
            // With no copy, the shipped config's switches are off: F1, Ctrl+Shift+F and Ctrl+T
            // open no menu and draw no label.
            string screen = Host.run(NewPlayer + "key F1\nkey LeftControl+LeftShift+F\nkey LeftControl+T\nframes 400\nscreen\n");
            Assert.Contains("window MainMenuWindow\n", screen);
            Assert.DoesNotContain("DebugContextMenu", screen);
            Assert.DoesNotContain("label ", screen);
        }

        [Fact]
        public void DebugMenuShowsTheStatsWhoseSpeedKeysChangeTheGameplaySpeedAndWhoseNextButtonPlaysTheNextLevel()
        {
            // the level completed (F4) shows its afterword comic; Next plays level 2 meanwhile, and the comic runs out there
            string folder = developerCopy(("DebugMode", "true"));
            string[] screens = Host.run(InLevel + "key F1\nframes 5\nscreen\nclick Debug stats\nframes 60\nkey KeypadPlus\nscreen\nkey F4\nframes 100\nclick Next\nframes 600\nscreen\n", folder: folder)
                .Split("window LevelMainUIWindow\n");
            // Three dumps give four pieces.
            Assert.Equal(4, screens.Length);
            Assert.Contains("window DebugContextMenu\n", screens[1]);
            Assert.Contains("  Debug stats\n    label: Debug stats\n", screens[1]);
            // The menu is open, but the stats are not shown yet.
            Assert.DoesNotContain("label FPS: ", screens[1]);
            Assert.Contains("LevelNumberText: Level 1\n", screens[2]);
            Assert.Contains("label FPS: ", screens[2]);
            Assert.Contains("label Errors: 0\n", screens[2]);
            // After one KeypadPlus the speed reads 1.05.
            Assert.Contains("label Gameplay speed: 1.05\n", screens[2]);
            Assert.Contains("button Next\n", screens[2]);
            Assert.Contains("LevelNumberText: Level 2\n", screens[3]);
            Assert.DoesNotContain("window LevelWinPopup", screens[3]);
        }

        [Fact]
        public void FpsCheatKeyTogglesTheFpsOverlay()
        {
            string folder = developerCopy(("enableFPSCheat", "true"));
            string[] screens = Host.run(NewPlayer + "key LeftControl+LeftShift+F\nscreen\nkey LeftControl+LeftShift+F\nscreen\n", folder: folder)
                .Split("window MainMenuWindow\n");
            Assert.Contains("label FPS: ", screens[1]);
            Assert.Contains("label Build: ", screens[1]);
            // The second press hides the overlay and leaves no label at all.
            Assert.DoesNotContain("label ", screens[2]);
        }

        [Fact]
        public void CheatKeysGiveResourcesAndCompleteTheLevel()
        {
            string folder = developerCopy(("CheatMode", "true"));
            string[] screens = Host.run(InLevel + "click MA: herobase\nframes 10\nkey F3\nframes 10\nscreen\nkey F4\nframes 100\nclick NextComicsButton\nframes 30\nclick NextComicsButton\nframes 60\nscreen\n", folder: folder)
                .Split("window LevelMainUIWindow\n");
            // After F3 the hero base reports 21 of 21 workers.
            Assert.Contains("    workers: 21|21\n", screens[1]);
            Assert.DoesNotContain("window LevelWinPopup", screens[1]);
            // The popup appears only after F4 and the two comic pages.
            Assert.Contains("window LevelWinPopup", screens[2]);
        }

        [Fact]
        public void BotStartedOnTheMapPlaysLevelOneToAWinAndGoesOn()
        {
            string folder = developerCopy(("DebugMode", "true"));
            // Ctrl+T on the map starts the bot, and sixty dumps 60 frames apart give it time to
            // play.
            string output = Host.run(NewPlayer + "click PlayButton\nframes 60\nkey LeftControl+T\n" + string.Concat(Enumerable.Repeat("frames 60\nscreen\n", 60)), folder: folder);
            int win = output.IndexOf("window LevelWinPopup\n");
            Assert.True(win > 0);
            // Level 2 must show after the win popup, not before it.
            Assert.Contains("LevelNumberText: Level 2\n", output.Substring(win));
        }

        [Fact]
        public void WeatherPanelStepsTheLevelsWeatherAndCloses()
        {
            string folder = developerCopy(("DebugMode", "true"));
            string[] screens = Host.run(InLevel + "key F8\nframes 5\nscreen\nclick +\nframes 5\nscreen\nclick X\nframes 5\nscreen\n", folder: folder)
                .Split("window LevelMainUIWindow\n");
            // Reads the panel's SizeX with the invariant culture, so a '.' decimal parses under
            // any locale.
            float sizeX(string screen) => float.Parse(Regex.Match(screen, "canvas WeatherParamsPanel\n  SizeX=(.*)\n").Groups[1].Value, CultureInfo.InvariantCulture);
            // One click on + raises SizeX by 0.05, compared to 3 decimal places.
            Assert.Equal(sizeX(screens[1]) + 0.05f, sizeX(screens[2]), 3);
            // X closed the panel.
            Assert.DoesNotContain("WeatherParamsPanel", screens[3]);
        }
    }
}
