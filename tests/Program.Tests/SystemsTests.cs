/*
 * Checks the saved user profile, the locale and the audio manager against real files: profiles are
 * written to a fresh temporary folder that each test deletes, while the locale and sounds come
 * from the game's data under the repository root. Stored values belong to the current player, and
 * switching to a player reads that player's file.
 */
using System;
using System.IO;
using App;
using Collections;
using EditorEvents2;
using ni.logic.profile;
using ni.utils.str;
using Tweening;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class SystemsTests
    {
        /// <summary>
        /// A random folder name gives each test its own saves, so tests do not see each other's
        /// players.
        /// </summary>
        private static string newSavesFolder() => Path.Combine(Path.GetTempPath(), "saves-" + Path.GetRandomFileName());

        [Fact]
        public void PlayersAndTheirValuesAreSavedAndLoadedBack()
        {
            string folder = newSavesFolder();
            var profile = new UserProfile(folder);
            int changes = 0;
            GameContext.eventRouter.registerListener<PlayerChangedEvent>(evt => changes++);
            profile.createPlayer("Anna");
            profile.putIntValue("relax_SHOP_POINTS", 12);
            profile.save(false);
            profile.createPlayer("Boris");
            // Values are per player: the newly created Boris has no such key, so it reads 0.
            Assert.Equal(0, profile.getIntValue("relax_SHOP_POINTS"));
            profile.setCurrentPlayer(0);

            var loaded = new UserProfile(folder);
            loaded.load();
            loaded.setCurrentPlayer(loaded.getCurrentPlayerId());
            Directory.Delete(folder, true);
            // The listener counts player changes across creating, switching and loading; at least
            // three are expected.
            Assert.True(changes >= 3);
            Assert.Equal(2, loaded.getPlayersCount());
            Assert.Equal("Anna", loaded.getActivePlayerName());
            Assert.Equal(12, loaded.getIntValue("relax_SHOP_POINTS"));
            // Name uniqueness ignores case: "boris" clashes with the saved "Boris".
            Assert.False(loaded.isPlayerNameUnique("boris"));
        }

        [Fact]
        public void DeletingAPlayerKeepsTheCurrentOneOrLeavesNone()
        {
            string folder = newSavesFolder();
            var profile = new UserProfile(folder);
            profile.createPlayer("Anna");
            profile.createPlayer("Boris");
            // Deleting index 0 moves Boris down to id 0 and keeps him current; deleting the last
            // player then leaves none current.
            profile.deletePlayer(0);
            Assert.Equal("Boris", profile.getActivePlayerName());
            Assert.Equal(0, profile.getCurrentPlayerId());
            profile.deletePlayer(0);
            Directory.Delete(folder, true);
            Assert.False(profile.hasCurrentPlayer());
            Assert.Equal(0, profile.getPlayersCount());
            // With no player, getFloat falls back to the supplied default of 0.5.
            Assert.Equal(0.5f, profile.getFloat(profile.getCurrentPlayerId(), "HSBA.saturation", 0.5f));
        }

        [Fact]
        public void ABrokenPlayerFileCannotBeLoaded()
        {
            string folder = newSavesFolder();
            var profile = new UserProfile(folder);
            profile.createPlayer("Anna");
            // Player data lives in player_<name>.txt; corrupting it makes the next switch to that
            // player throw LoadException.
            File.WriteAllText(Path.Combine(folder, "player_Anna.txt"), "{ broken");
            Assert.Throws<LoadException>(() => profile.setCurrentPlayer(0));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LocaleTranslatesKnownKeysAndLeavesOthers()
        {
            bool loaded = false;
            LocaleLoadedEvent.addListener(evt => loaded = true);
            GameContext.locale.LoadLocale(Str.create("en"));
            Assert.True(loaded);
            Assert.Equal("Loading...", GameContext.locale.LocalizeKey(Str.create("%loading%")));
            // Localize returns an unknown key unchanged, percent signs included.
            Assert.Equal("%no_such_text%", GameContext.locale.Localize("%no_such_text%"));
        }

        [Fact]
        public void ANamedSoundPlaysOnItsSource()
        {
            GameContext.locale.LoadLocale(Str.create("en"));
            // Sounds are started before playing; the clip is named by the last part of the path.
            GameContext.audioManager.startAllSounds();
            AudioSource source = GameContext.audioManager.playSound("ui/button_click", false, 1);
            Assert.True(source.isPlaying);
            Assert.Equal("button_click", source.clip.name);
            // A second request for the same sound while the first still plays returns null, as
            // does an unknown name; stopAll keeps the playing source from reaching later tests.
            Assert.Null(GameContext.audioManager.playSound("ui/button_click", false, 1));
            Assert.Null(GameContext.audioManager.playSound("no_such_sound", false));
            GameContext.audioManager.stopAll();
        }
    }
}
