using ni.ui;

namespace Tweening
{
    /// <summary>
    ///     The windows part of the game's shared services.
    /// </summary>
    public static partial class GameContext
    {
        public static readonly WindowManager windowManager = new WindowManager();
    }
}
