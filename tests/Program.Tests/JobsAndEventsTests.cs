using System;
using System.Collections.Generic;
using Audio;
using EditorEvents2;
using ni.events;
using Tweening;
using Xunit;

namespace Program.Tests
{
    public class JobsAndEventsTests
    {
        [Fact]
        public void EventReachesListenersLatestFirstAndNotAfterUnlisten()
        {
            var router = new EventRouter();
            var calls = new List<string>();
            router.registerListener<GameplayPauseEvent>(e => calls.Add("first"));
            IListenerHolder second = router.registerListener<GameplayPauseEvent>(e => calls.Add("second"));
            router.fireEvent(new GameplayPauseEvent());
            second.unlisten();
            router.fireEvent(new GameplayPauseEvent());
            Assert.Equal(new[] { "second", "first", "first" }, calls);
        }

        [Fact]
        public void ThrowingListenerDoesNotStopTheOthers()
        {
            var router = new EventRouter();
            int calls = 0;
            router.registerListener<GameplayPauseEvent>(e => calls++);
            router.registerListener<GameplayPauseEvent>(e => throw new InvalidOperationException("listener failed"));
            router.fireEvent(new GameplayPauseEvent());
            Assert.Equal(1, calls);
        }

        [Fact]
        public void PausingGameplayFiresPauseEventOnlyOnChange()
        {
            int calls = 0;
            IListenerHolder holder = GameContext.eventRouter.registerListener<GameplayPauseEvent>(e => calls++);
            GameTime.SetPausedByTutorial(true);
            GameTime.SetPausedByTutorial(true);
            bool paused = GameTime.IsGameplayPaused();
            GameTime.SetPausedByTutorial(false);
            holder.unlisten();
            Assert.True(paused);
            Assert.Equal(2, calls);
        }

        [Fact]
        public void PriorityWorkQueuePopsInPriorityOrder()
        {
            var queue = new PriorityWorkQueue();
            foreach (int item in new[] { 5, 1, 4, 3 })
                queue.add(item);
            queue.remove((object)4);
            var popped = new List<int>();
            for (QueueHandle head = queue.iterator(); head != null; head = queue.iterator())
            {
                popped.Add((int)head.current());
                queue.remove(head);
            }
            Assert.Equal(new[] { 1, 3, 5 }, popped);
        }
    }
}
