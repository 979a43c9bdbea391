using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    /// <summary>The main menu's shop, albums and extras box, reached as the player reaches them.</summary>
    public class MetaTests
    {
        /// <summary>
        ///     Runs the host for a player "Player" whose profile holds the given values (keys the game itself writes,
        ///     as when a level is won); gives what it printed and the profile's file after the run.
        /// </summary>
        private static string run(string values, string input, out string profile)
        {
            // A fresh folder per run, so one test's profile never reaches another's.
            string saves = Path.Combine(Path.GetTempPath(), "rescueteam-" + Path.GetRandomFileName());
            string folder = Directory.CreateDirectory(Path.Combine(saves, "Rescue Team", "Saves")).FullName;
            // Encoding.Unicode writes UTF-16 with a byte order mark, and ReadAllText reads the
            // profile back by that mark.
            File.WriteAllText(Path.Combine(folder, "players.txt"), "{ \"current\": 0, \"players\": [ { \"name\": \"Player\" } ] }", Encoding.Unicode);
            // The values go in bare: JSON members, comma separated, with no braces.
            File.WriteAllText(Path.Combine(folder, "player_Player.txt"), "{ " + values + " }", Encoding.Unicode);
            // Given this folder, the game reads these files as the saves of its one player.
            string output = Host.run("frames 200\n" + input, saves);
            profile = File.ReadAllText(Path.Combine(folder, "player_Player.txt"));
            return output;
        }

        [Fact]
        public void ShopSellsAnUpgradeForTheShopPointsOfWonLevelsWhoseAchievementTheToastShowsAndTheListCounts()
        {
            // With 12 points the 15-point item is out of reach, and the 5-point one leaves 12 - 5
            // = 7.
            string output = run("\"newbie_SHOP_POINTS\": 12", "click AchievesButton\nframes 30\nscreen\nclick BackButton\nframes 30\nclick ShopButton\nframes 60\nscreen\n"
                + "click purchase_button2\nframes 5\nclick purchase_button0\nframes 200\nscreen\nclick BackButton\nframes 30\nclick AchievesButton\nframes 30\nscreen\n", out string profile);
            // Three parts: the text before the shop, the first shop screen, then everything from
            // the second. The last achievements screen holds no shop.
            string[] screens = output.Split("window ShopWindow\n");
            Assert.Equal(3, screens.Length);
            Assert.Contains("    ShopPointsText: 12\n", screens[1]);
            Assert.Contains("    item_cost0: 5\n    purchase_button0\n      Text: Buy\n", screens[1]);
            Assert.Contains("    item_cost2: 15\n", screens[1]);
            // 15 is more than 12: that button does nothing; the first upgrade is bought, and the profile keeps it
            Assert.Contains("    ShopPointsText: 7\n", screens[2]);
            Assert.Contains("    item_cost0: 5\n    purchased_text0: Purchased\n", screens[2]);
            Assert.Contains("    purchase_button2\n", screens[2]);
            Assert.Contains("\"newbie_SHOP_POINTS\": 7", profile);
            Assert.Contains("\"newbie_SHOP_ITEM_PURCHASED_0\": true", profile);
            // the purchase finds its achievement: the toast shows it, the list counts it
            screens = output.Split("window AchievesWindow\n");
            Assert.Equal(3, screens.Length);
            Assert.StartsWith("  gridground\n    Logo\n    CollectedText: Achievements: 0/1\n", screens[1]);
            Assert.Contains("            achieveName: Shopper\n", screens[1]);
            Assert.Contains("window AchieveFoundWindow\n  gridground\n    AchieveName: Shopper\n    AchieveDesc: Buy the first upgrade in the shop\n", screens[1]);
            Assert.Contains("    CollectedAchievesText: Achievements: 1/1\n", screens[1]);
            Assert.StartsWith("  gridground\n    Logo\n    CollectedText: Achievements: 1/1\n", screens[2]);
        }

        [Fact]
        public void AlbumsShowTheEvidenceOfTheLevelsWonWithItsTitleAndTheCriminalTagFoundInLevel2()
        {
            // the menu's mode hover zone shows its tooltip first;
            // level 2 played: its criminal tag picked up, then its two trees; the level won (the last one) ends with the credits
            string output = run("\"newbie_COMPLETED_LEVEL_1\": true, \"newbie_COMPLETED_LEVEL_15\": true",
                "hover GameplayModeHoverZone\nframes 120\nscreen\nclick PlayButton\nframes 60\nclick PlayLevelButton2\nframes 500\nclick StartButton\nframes 60\nclick LevelBorder\nframes 30\n"
                + "click MA: criminaltag\nframes 400\nscreen\nclick OkButton\nframes 30\nclick MA: tree\nframes 30\nclick MA: tree#2\nframes 1200\n"
                + "click NextButton\nframes 300\nclick BackButton\nframes 100\n"
                + "click EvidenceButton\nframes 60\nhover evidenceTag0\nframes 120\nscreen\nclick BackButton\nframes 60\nclick CriminalTagsButton\nframes 60\nscreen\n", out _);
            // No %name% pattern may remain in any printed text.
            Assert.DoesNotMatch("%[A-Za-z0-9_?]+%", output);
            // The first main menu screen is the hover's, and it holds the tooltip, whose text
            // wraps over three lines.
            Assert.Contains("window LobbyInfoPopup\n", output.Split("window MainMenuWindow\n")[1]);
            Assert.Contains("        Text: Newbie: timed\nlevels, stars for\nspeed\n", output.Split("window MainMenuWindow\n")[1]);
            Assert.Contains("window CriminalTagsFoundWindow\n  gridground\n    WindowTitleText: A rare find!\n    TitleText: A criminal's tag: it joins the album.\n", output);
            // Cut at the next window header, so only the evidence window's own lines are kept.
            string evidence = output.Split("window EvidenceWindow\n")[1].Split("window ")[0];
            string tags = output.Split("window CriminalTagsWindow\n")[1];
            // level 15 won gives the first evidence in place of its outline; the others stay outlines
            Assert.Contains("    evidenceTag0\n    gmstandartsectwoitm1\n", evidence);
            Assert.DoesNotContain("gmstandartsectwoitm0", evidence);
            Assert.DoesNotContain("evidenceTag1", evidence);
            Assert.Contains("    evidenceCounterText: 1/5\n", evidence);
            // its title shows over it; the Back beside it still takes its click (the criminal tags' album opens)
            Assert.Contains("window MapInfoPopup\n  myMultilineBack\n  topLeft\n  myContentHolder\n    contentMinSize\n    myContent\n      myTitleHolder\n        Text: Evidence 1\n",
                output.Split("window EvidenceWindow\n")[1].Split("window CriminalTagsWindow\n")[0]);
            Assert.Contains("    criminalTag0\n    criminalTagsCounterText: 1/5\n", tags);
            Assert.DoesNotContain("criminalTag1", tags);
        }

        [Fact]
        public void ExtrasBoxOverTheMenuOpensEachPartAndShowsOnlyTheCollectionFound()
        {
            string output = run("\"newbie_gmextrasectwoitm_found_1\": true",
                "click ExtraButton\nframes 60\nclick OptionsButton\nframes 30\nclick level_btn\nframes 60\nscreen\nclick BackButton#2\nframes 60\n"
                + "click ConceptArtButton\nframes 30\nclick FullscreenButton\nframes 60\nscreen\nclick picture\nframes 60\n"
                + "click MusicButton\nframes 30\nclick PlayButton#2\nframes 80\nscreen\nframes 80\nscreen\n"
                + "click BiographyButton\nframes 30\nclick BiographyButton1\nframes 60\nscreen\nclick BackButton#2\nframes 60\n"
                + "click FbiFilesButton\nframes 30\nclick FbiFilesButton2\nframes 30\nclick FbiFilesButton1\nframes 60\nclick RightButton\nframes 30\nscreen\n"
                + "click BackButton#2\nframes 60\nclick CollectionButton\nframes 10\nscreen\n"
                + "click MusicButton\nframes 30\nclick PlayButton#2\nframes 30\nclick PauseButton\nframes 60\nscreen\nframes 60\nscreen\n", out _);
            // a screen a part: the main menu under the box is printed first
            string[] screens = output.Split("window MainMenuWindow\n");
            // Ten parts: the text before the menu, then nine screens, each with the menu under the
            // box.
            Assert.Equal(10, screens.Length);
            Assert.DoesNotMatch("%[A-Za-z0-9_?]+%", output);
            // the box takes the clicks meant for the menu beneath
            Assert.DoesNotContain("OptionsWindow", output);
            Assert.Contains("window LevelGuideWindow\n  gridground\n    levelGuideLabel: Level 1 guide\n    secondTitleText: Level 1\n", screens[1]);
            // the guide refills the slide area's grid it holds after emptying it
            Assert.Contains("    LevelGuideSlideArea\n      Content\n        Data/Windows/ExtraPassingLevel\n", screens[1]);
            Assert.Contains("window ArtViewWindow\n  gridground\n    picture\n", screens[2]);
            // the track played goes on to its end (2 s), then offers Play again with its listed time
            Assert.Contains("            composition_txt: Main theme\n            PauseButton\n", screens[3]);
            Assert.Contains("            trackTime: 00:01\n", screens[3]);
            Assert.Contains("            composition_txt: Main theme\n            PlayButton\n            TrackScroll\n            scrollProgress\n            trackTime: 00:56\n", screens[4]);
            Assert.Contains("window PersonBiographyWindow\n  gridground\n    secondTitleText: Captain Ray\n", screens[5]);
            Assert.Contains("            textBlock4: Courage\n            starsHolder1\n", screens[5]);
            // file 1 opens; file 2 (from level 2 on) stays locked, from the box and from file 1
            Assert.Contains("            FbiFilesButton1\n            FbiFilesButton2\n              locker\n", screens[6]);
            Assert.Contains("window FbiFileWindow\n  gridground\n    secondTitleText: File 1: The storm\n", screens[6]);
            Assert.DoesNotContain("File 2", output);
            Assert.Contains("    subTitle: Collection\n", screens[7]);
            // the item found on a won level shows; the others stay locked away
            Assert.Contains("      gmextrasectwoitm1\n", screens[7]);
            Assert.DoesNotContain("gmextrasectwoitm2", screens[7]);
            // Pause offers Play again and stops the track where it is: its time stands still
            Assert.Contains("            composition_txt: Main theme\n            PlayButton\n", screens[8]);
            // The whole sound line with its position, taken from the paused screen.
            string paused = Regex.Match(screens[8], "sound .*\n").Value;
            Assert.Matches("^sound Lobby0 0\\.\\d+ s\n$", paused);
            // The same line sixty frames later: the position has not moved.
            Assert.Contains(paused, screens[9]);
        }
    }
}
