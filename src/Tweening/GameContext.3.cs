using App;
using Audio;
using EditorEvents2;
using ni.logic.profile;
using System.IO;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    ///     The player's part of the game's shared services: the profiles, the texts of the language, the resources
    ///     and the sounds.
    /// </summary>
    public static partial class GameContext
    {
        /// <summary>The players' profiles, kept in the Saves folder of the game's own data folder.</summary>
        public static readonly UserProfile userProfile = new UserProfile(Path.Combine(Application.persistentDataPath, "Saves"));
        public static readonly LocalizationManager locale = new LocalizationManager();
        public static readonly ResourceManager resourceManager = new ResourceManager();
        public static readonly AudioManager audioManager = new AudioManager();
    }
}
