using App;
using Audio;
using EditorEvents2;
using ni.game.logic;
using ni.logic.profile;
using ni.utils.str;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    ///     The player's part of the game's shared services: the profiles, the game modes (the "wells": newbie, expert,
    ///     relax), the texts of the language, the resources and the sounds.
    /// </summary>
    public static partial class GameContext
    {
        /// <summary>The players' profiles, kept in the Saves folder of the game's own data folder.</summary>
        public static readonly UserProfile userProfile = new UserProfile(Path.Combine(getDataFolderPath(), "Saves"));
        public static readonly LocalizationManager locale = new LocalizationManager();
        public static readonly ResourceManager resourceManager = new ResourceManager();
        public static readonly AudioManager audioManager = new AudioManager();

        // The game modes in order, each with its rules: timed (best times, stars by time), and whether work may be
        // given to the workers not yet free (counted among all those not locked).
        private static readonly List<Str> myWells = new List<Str>();
        private static readonly List<bool> myWellTimeModes = new List<bool>();
        private static readonly List<bool> myWellMultiModes = new List<bool>();
        private static Str myGameMode;

        /// <summary>Adds a game mode at its place in the order.</summary>
        public static void createPlayer(int index, Str name, bool isTimeMode, bool isMulti)
        {
            myWells.Insert(index, name);
            myWellTimeModes.Insert(index, isTimeMode);
            myWellMultiModes.Insert(index, isMulti);
        }

        public static int getWellCount()
        {
            return myWells.Count;
        }

        public static Str getWellName(int index)
        {
            return myWells[index];
        }

        /// <summary>The game mode played (the prefix of the player's progress kept in the profile); null until one is set.</summary>
        public static Str gameMode()
        {
            return myGameMode;
        }

        public static int getGameModeIndex()
        {
            return myWells.IndexOf(myGameMode);
        }

        /// <summary>Sets the game mode played (saved in the player's profile when asked) and tells it (ExtraLockResetEvent).</summary>
        public static void setWell(Str mode, bool save)
        {
            myGameMode = mode;
            if (save)
            {
                userProfile.putStringValue(SystemStrings.str_gameplayMode.String, mode.String);
            }
            eventRouter.fireEvent(new ExtraLockResetEvent());
        }

        public static bool isTimeMode()
        {
            int index = getGameModeIndex();
            return index >= 0 && myWellTimeModes[index];
        }

        public static bool getSimulationMode()
        {
            int index = getGameModeIndex();
            return index >= 0 && myWellMultiModes[index];
        }
    }
}
