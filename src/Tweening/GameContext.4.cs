using ni.game.based;
using ni.game.logic;
using ni.ui.shortcuts;

namespace Tweening
{
    /// <summary>
    ///     The game's managers of shared services: keyboard shortcuts, the screen mode, the levels and scenes,
    ///     and the descriptors bound to the game's objects.
    /// </summary>
    public static partial class GameContext
    {
        // Made on first use: they listen on the event router, which another part of the class sets up.
        private static ShortcutManager myShortcutManager;
        private static DisplayManager myScreenManager;
        private static LevelManager myLevelManager;

        public static readonly GameObjectDescriptorManager gameObjectDescriptorManager = new GameObjectDescriptorManager();

        public static ShortcutManager shortcutManager => myShortcutManager ??= new ShortcutManager();
        public static DisplayManager screenManager => myScreenManager ??= new DisplayManager();
        public static LevelManager levelManager => myLevelManager ??= new LevelManager();
    }
}
