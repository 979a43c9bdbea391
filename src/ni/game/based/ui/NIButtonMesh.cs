using Tweening;

namespace ni.game.based.ui
{
    /// <summary>The push button of the game's windows, drawn by an animator object.</summary>
    public class NIButtonMesh : NIButtonBaseMesh
    {
        /// <summary>Presses the enabled button by a job of the next frame, as a click would (the auto-player's way).</summary>
        public void createClickJob()
        {
            GameContext.jobProcessor.Schedule(0, delegate
            {
                if (isEnabled())
                {
                    press();
                }
            }, "click");
        }
    }
}
