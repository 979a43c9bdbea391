/*
 * Checks job and event handling: frame jobs run only when Update is called after their delay has
 * passed on GameTime, and each test moves GameTime forward with UpdateDeltaTime to an offset from
 * its real start time. ChainJob steps hand each result to the next, and routers and
 * EventDispatcher deliver in a set order past throwing handlers. Other tests cover
 * PriorityWorkQueue, AsyncJobProcessor's thread, OrderedLockScope and an achievement listener.
 * GameTime's pause flag and GameContext's router are shared, so tests that set them set them back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Audio;
using Collections;
using EditorEvents2;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.ui;
using ni.utils.calc;
using ni.utils.str;
using Tweening;
using Xunit;

namespace Program.Tests
{
    public class JobsAndEventsTests
    {
        [Fact]
        public void GameplayJobWaitsWhileGameplayIsPaused()
        {
            float start = GameTime.RealtimeSinceStartup();
            var processor = new FrameJobProcessor(true);
            int runs = 0;
            // The delay is 100 ms, as the timed tests show. At 0.5 s the job is long due, but
            // paused gameplay holds it; once unpaused, the update at 0.65 s runs it once.
            processor.Schedule(100, () => runs++, "gameplay");
            processor.Update();
            GameTime.SetPausedByTutorial(true);
            GameTime.UpdateDeltaTime(start + 0.5f);
            processor.Update();
            GameTime.SetPausedByTutorial(false);
            int runsWhilePaused = runs;
            GameTime.UpdateDeltaTime(start + 0.65f);
            processor.Update();
            Assert.Equal(0, runsWhilePaused);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void StartingANamedJobAgainReplacesTheFirst()
        {
            float start = GameTime.RealtimeSinceStartup();
            var registry = new NamedJobRegistry(false);
            var ran = new List<string>();
            // Both jobs share one name, so the second replaces the first. They are run by
            // GameContext.jobProcessor, updated at 0.2 s, past the 100 ms delay.
            registry.Start(100, () => ran.Add("first"), "named");
            registry.Start(100, () => ran.Add("second"), "named");
            GameContext.jobProcessor.Update();
            GameTime.UpdateDeltaTime(start + 0.2f);
            GameContext.jobProcessor.Update();
            Assert.Equal(new[] { "second" }, ran);
        }

        [Fact]
        public void JobChainRunsStepsInOrderAndCatchRecoversAFailedStep()
        {
            var steps = new List<string>();
            object result = null;
            // Trace: the start gives 1, and the first step records a1 and returns 2. The next step
            // throws, Catch records caught and returns true, and the following step gets 2, the
            // last good value. It records b2 and returns 3 as the result, and the unhandled
            // callback is never reached.
            new ChainJob((done, fail) => done(1, null), "chain")
                .Then((value, blackboard) => { steps.Add("a" + value); return 2; })
                .Then((value, blackboard) => throw new InvalidOperationException("step failed"))
                .Catch((error, blackboard) => { steps.Add("caught"); return true; })
                .Then((value, blackboard) => { steps.Add("b" + value); return 3; })
                .Run((value, blackboard) => result = value, (error, blackboard) => { steps.Add("unhandled"); return null; });
            Assert.Equal(new[] { "a1", "caught", "b2" }, steps);
            Assert.Equal(3, result);
        }

        [Fact]
        public void JobHeldAndResumedRunsAfterTheTimeItHadLeft()
        {
            float start = GameTime.RealtimeSinceStartup();
            var processor = new FrameJobProcessor();
            var runs = new List<float>();
            ScheduledJob timer = processor.Schedule(100, () => runs.Add(GameTime.RealtimeSinceStartup() - start), "comicsFrame");
            processor.Update();
            GameTime.UpdateDeltaTime(start + 0.04f);
            // Trace: held at 0.04 s with 60 of its 100 ms left and resumed at 0.5 s, the job is
            // due at 0.56 s. The update at 0.55 s is early, the one at 0.58 s runs it, and 0.7 s
            // does not run it again.
            processor.Cancel(timer);
            processor.Update();
            GameTime.UpdateDeltaTime(start + 0.5f);
            processor.Update();
            processor.Resume(timer);
            processor.Update();
            foreach (float at in new[] { 0.55f, 0.58f, 0.7f })
            {
                GameTime.UpdateDeltaTime(start + at);
                processor.Update();
            }
            Assert.Single(runs);
            Assert.Equal(0.58f, runs[0], 3);
        }

        [Fact]
        public void RepeatedJobRunsItsCountOfTimes()
        {
            float start = GameTime.RealtimeSinceStartup();
            var processor = new FrameJobProcessor();
            int runs = 0;
            // Repeats with a count of 3: eight updates 0.15 s apart could run it eight times, but
            // it stops at three and leaves the processor, so GetCount is 0.
            processor.Schedule(100, () => runs++, "repeated", true, 3);
            processor.Update();
            for (int i = 1; i <= 8; i++)
            {
                GameTime.UpdateDeltaTime(start + 0.15f * i);
                processor.Update();
            }
            Assert.Equal(3, runs);
            Assert.Equal(0, processor.GetCount());
        }

        [Fact]
        public void NestedChainFeedsTheNextStepAndAnUncaughtErrorReachesTheErrorCallback()
        {
            object result = null, error = null;
            // A step that returns a ChainJob passes on that chain's result: 1 becomes 11 inside,
            // is doubled to 22, then becomes 23.
            new ChainJob((done, fail) => done(1, null), "outer")
                .Then((value, blackboard) => new ChainJob((done, fail) => done((int)value + 10, null), "inner")
                    .Then((inner, blackboard2) => (int)inner * 2))
                .Then((value, blackboard) => (int)value + 1)
                .Run((value, blackboard) => result = value, (e, blackboard) => error = e);
            Assert.Equal(23, result);

            // A failure at the start skips every Then and the success callback; the error callback
            // gets the failure value, and result keeps 23.
            new ChainJob((done, fail) => fail("no data", null), "failing")
                .Then((value, blackboard) => result = "ran")
                .Run((value, blackboard) => result = "done", (e, blackboard) => error = e);
            Assert.Equal("no data", error);
            Assert.Equal(23, result);
        }

        [Fact]
        public void LongChainGoesOnInLaterFramesAndEndsWithItsResult()
        {
            float start = GameTime.RealtimeSinceStartup();
            var chain = new ChainJob((done, fail) => done(0, null), "long");
            for (int i = 0; i < 250; i++)
                chain.Then((value, blackboard) => (int)value + 1);
            object result = null;
            chain.Run((value, blackboard) => result = value, (e, blackboard) => result = e);
            // Null here shows that Run returns before the 250 steps end; the rest finish over ten
            // updates 20 ms apart.
            object rightAway = result;
            for (int frame = 1; frame <= 10; frame++)
            {
                GameTime.UpdateDeltaTime(start + 0.02f * frame);
                GameContext.jobProcessor.Update();
            }
            Assert.Null(rightAway);
            Assert.Equal(250, result);
        }

        [Fact]
        public void EventReachesListenersLatestFirstPastAThrowingOneAndNotAfterUnlisten()
        {
            var router = new EventRouter();
            var calls = new List<string>();
            // The first fire reaches the latest listener first, then goes past the throwing one to
            // the first. After unlisten only the first records, so first appears twice.
            router.registerListener<GameplayPauseEvent>(e => calls.Add("first"));
            router.registerListener<GameplayPauseEvent>(e => throw new InvalidOperationException("listener failed"));
            IListenerHolder second = router.registerListener<GameplayPauseEvent>(e => calls.Add("second"));
            router.fireEvent(new GameplayPauseEvent());
            second.unlisten();
            router.fireEvent(new GameplayPauseEvent());
            Assert.Equal(new[] { "second", "first", "first" }, calls);
        }

        [Fact]
        public void PausingGameplayFiresPauseEventOnlyOnChange()
        {
            int calls = 0;
            // On the shared router, true set twice fires once, since the second call changes
            // nothing; false fires again, for 2 calls.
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
            // The cast selects removal by value, which drops 4. The loop then takes the head, the
            // lowest value, and removes it by handle until iterator gives null.
            queue.remove((object)4);
            var popped = new List<int>();
            for (QueueHandle head = queue.iterator(); head != null; head = queue.iterator())
            {
                popped.Add((int)head.current());
                queue.remove(head);
            }
            Assert.Equal(new[] { 1, 3, 5 }, popped);
        }

        [Fact]
        public void AsyncProcessorRunsDueJobsOnItsThreadButNotCancelledOnes()
        {
            var processor = new AsyncJobProcessor();
            var ran = new List<string>();
            var done = new ManualResetEventSlim();
            // Cancelled before Start, so it never runs, although its 10 ms delay is shorter than
            // the kept job's 60 ms.
            ScheduledJob cancelled = processor.ScheduleJob(10, () => ran.Add("cancelled"), "cancelled");
            processor.ScheduleJob(60, () => { ran.Add("kept"); done.Set(); }, "kept");
            processor.Cancel(cancelled);
            processor.Start();
            Assert.True(done.Wait(5000));
            processor.Stop();
            Assert.Equal(new[] { "kept" }, ran);
        }

        [Fact]
        public void OrderedLockScopesOverOnePairTakenInEitherOrderDoNotDeadlock()
        {
            object a = new object(), b = new object();
            int count = 0;
            Thread take(object first, object second)
            {
                var thread = new Thread(() =>
                {
                    for (int i = 0; i < 20000; i++)
                        using (new OrderedLockScope(first, second))
                            count++;
                });
                thread.Start();
                return thread;
            }
            // The two threads take the same pair in opposite orders, the case where plain nested
            // locks can deadlock. Both joining within 10 s, and unsynchronized increments
            // totalling 40000, show the scopes neither deadlock nor overlap.
            Thread one = take(a, b), other = take(b, a);
            Assert.True(one.Join(10000) && other.Join(10000));
            Assert.Equal(40000, count);
        }

        [Fact]
        public void AchievementListenerHolderCountsRisesUntilDestroyed()
        {
            var source = new CalcVarInt(Str.create("test.hook.source"), 0, 1, "0,100");
            var total = new CalcVarFloat(Str.create("test.hook.total"), 0f);
            // Trace: inc 3 rises from 0 to 3 and adds 3; setValue 1 is a fall and adds nothing;
            // inc 2 rises from 1 to 3 and adds 2, for a total of 5. After destroy, the inc 5 is
            // not counted, and a second destroy is accepted.
            var holder = new AchieveManager.ListenerHolder(source, total);
            source.inc(3);
            source.setValue(1);
            source.inc(2);
            holder.destroy();
            source.inc(5);
            holder.destroy();
            Assert.False(holder.isAlive());
            Assert.Equal(5f, (float)total.getValue());
        }

        /// <summary>
        /// Records each call; capture throws on the object named broken, and bubble stops
        /// propagation there.
        /// </summary>
        private class TracedEvent : EventDispatcher.Event
        {
            public readonly List<string> calls = new List<string>();
            public override void capture(BaseObject baseObject)
            {
                calls.Add("capture " + baseObject.name);
                if (baseObject.name == "broken")
                    throw new InvalidOperationException("handler failed");
            }
            public override void bubble(BaseObject baseObject)
            {
                calls.Add("bubble " + baseObject.name);
                stopPropagation = baseObject.name == "broken";
            }
        }

        [Fact]
        public void DispatchedEventIsCapturedFromTheLastObjectAndBubblesFromTheFirstUntilStopped()
        {
            var objects = new ActionList<BaseObject>(3);
            foreach (string name in new[] { "button", "broken", "window" })
            {
                BaseObject baseObject = BaseObject.createObject<BaseObject>(null, false);
                baseObject.name = name;
                objects.add(baseObject);
            }
            var evt = new TracedEvent();
            // Capture runs from the last object to the first and goes on past broken's throw.
            // Bubble runs from the first and stops after broken, so window is never bubbled, and
            // the first object is the target.
            EventDispatcher.dispatch(objects, evt);
            Assert.Same(objects.get(0), evt.Target);
            Assert.Equal(new[] { "capture window", "capture broken", "capture button", "bubble button", "bubble broken" }, evt.calls);
            for (int i = 0; i < objects.size(); i++)
                objects.get(i).destroy();
        }
    }
}
