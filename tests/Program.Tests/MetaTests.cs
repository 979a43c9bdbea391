using System.IO;
using System.Text;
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
            string saves = Path.Combine(Path.GetTempPath(), "rescueteam-" + Path.GetRandomFileName());
            string folder = Directory.CreateDirectory(Path.Combine(saves, "Rescue Team", "Saves")).FullName;
            File.WriteAllText(Path.Combine(folder, "players.txt"), "{ \"current\": 0, \"players\": [ { \"name\": \"Player\" } ] }", Encoding.Unicode);
            File.WriteAllText(Path.Combine(folder, "player_Player.txt"), "{ " + values + " }", Encoding.Unicode);
            string output = Host.run("frames 200\n" + input, saves);
            profile = File.ReadAllText(Path.Combine(folder, "player_Player.txt"));
            return output;
        }

        [Fact]
        public void ShopSellsAnUpgradeForTheShopPointsOfWonLevelsWhoseAchievementTheToastShowsAndTheListCounts()
        {
            string output = run("\"newbie_SHOP_POINTS\": 12", "click AchievesButton\nframes 30\nscreen\nclick BackButton\nframes 30\nclick ShopButton\nframes 60\nscreen\n"
                + "click purchase_button2\nframes 5\nclick purchase_button0\nframes 200\nscreen\nclick BackButton\nframes 30\nclick AchievesButton\nframes 30\nscreen\n", out string profile);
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
        public void AlbumsShowTheEvidenceAndCriminalTagsFound()
        {
            string output = run("\"newbie_COMPLETED_LEVEL_15\": true, \"newbie_CRIMINAL_TAG_FOUND_1\": true",
                "click EvidenceButton\nframes 60\nscreen\nclick BackButton\nframes 60\nclick CriminalTagsButton\nframes 60\nscreen\n", out _);
            string evidence = output.Split("window EvidenceWindow\n")[1].Split("window ")[0];
            string tags = output.Split("window CriminalTagsWindow\n")[1];
            // level 15 won gives the first evidence in place of its outline; the others stay outlines
            Assert.Contains("    evidenceTag0\n    gmstandartsectwoitm1\n", evidence);
            Assert.DoesNotContain("gmstandartsectwoitm0", evidence);
            Assert.DoesNotContain("evidenceTag1", evidence);
            Assert.Contains("    evidenceCounterText: 1/5\n", evidence);
            Assert.Contains("    criminalTag1\n    criminalTagsCounterText: 1/5\n", tags);
            Assert.DoesNotContain("criminalTag0", tags);
        }

        [Fact]
        public void ExtrasBoxOpensAGuideAndShowsOnlyTheCollectionFound()
        {
            string output = run("\"newbie_gmextrasectwoitm_found_1\": true",
                "click ExtraButton\nframes 60\nclick level_btn\nframes 60\nscreen\nclick BackButton\nframes 60\nclick CollectionButton\nframes 10\nscreen\n", out _);
            Assert.Contains("window LevelGuideWindow\n  gridground\n    levelGuideLabel: Level 1 guide\n    secondTitleText: Level 1\n", output);
            // the guide refills the slide area's grid it holds after emptying it
            Assert.Contains("    LevelGuideSlideArea\n      Content\n        Data/Windows/ExtraPassingLevel\n", output);
            string collection = output.Split("window ExtraBoxWindow\n")[2];
            Assert.Contains("    subTitle: Collection\n", collection);
            // the item found on a won level shows; the others stay locked away
            Assert.Contains("      gmextrasectwoitm1\n", collection);
            Assert.DoesNotContain("gmextrasectwoitm2", collection);
        }
    }
}
