using Tweening;
using Xunit;

namespace Program.Tests
{
    public class ContextTests
    {
        [Fact]
        public void LevelTimeStandsWhileGameplayIsPaused()
        {
            float start = GameTime.RealtimeSinceStartup();
            GameContext.startLevelTime();
            GameTime.UpdateDeltaTime(start + 2f);
            GameTime.SetPausedByPauseWindow(true);
            GameTime.UpdateDeltaTime(start + 5f);
            GameTime.SetPausedByPauseWindow(false);
            GameTime.UpdateDeltaTime(start + 6f);
            Assert.InRange(GameContext.getLevelTime(), 2999f, 3001f);
        }
    }
}
