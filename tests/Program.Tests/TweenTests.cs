/*
 * Drives the tween manager by hand through a fake game clock: each test resets real time to zero,
 * and every frame call moves it on by a fixed step and then updates all running tweens. The tests
 * check easing values, completion callbacks, sequencing and looping in groups, pausing by removal,
 * the gameplay flag used on level unload, and save and load through the tween serializer. Tweens
 * left running would be updated by later tests, so each test ends with its tweens completed or
 * removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ni.tween.ease;
using Tweening;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class TweenTests
    {
        /// <summary>Each test starts the clock at zero, where steps of a quarter second add up exactly.</summary>
        public TweenTests()
        {
            GameTime.SetRealtimeSinceStartup(0f);
        }

        /// <summary>One frame of the game loop: real time moves on by dt, then the tweens are updated.</summary>
        internal static void frame(float dt)
        {
            // UpdateDeltaTime takes the new absolute time, so dt is added to the current reading
            // rather than passed alone.
            GameTime.UpdateDeltaTime(GameTime.RealtimeSinceStartup() + dt);
            TweenManager.update();
        }

        [Fact]
        public void FloatTweenReachesItsEndThroughItsEaseAndFiresCompletion()
        {
            var values = new List<float>();
            int completed = 0;
            var tween = new FloatTween(1f, 0f, 10f, EaseFunctions.QuadOut, value => values.Add((float)value), false);
            tween.SetCallback(() => completed++);
            TweenManager.addTween(tween);

            frame(0.25f);
            // QuadOut at a quarter of a one-second tween gives 1 - (1 - 0.25)^2 = 0.4375 of the
            // way, so 0.4375 * 10 = 4.375.
            Assert.Equal(4.375f, values[0], 3);
            Assert.True(TweenManager.isTweenRunning(tween));
            for (int i = 0; i < 4; i++)
                frame(0.25f);

            // Frames at 0.25, 0.5, 0.75 and 1.0 give four values, the last exactly 10; the fifth
            // frame adds none, and the callback has run once.
            Assert.Equal(4, values.Count);
            Assert.Equal(10f, values[3]);
            Assert.Equal(1, completed);
            Assert.True(tween.IsCompleted());
            Assert.False(TweenManager.isTweenRunning(tween));
        }

        [Fact]
        public void TweenGroupRunsItsTweensInSequenceThenCompletes()
        {
            var log = new List<string>();
            var group = new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, 0f, 1f, EaseFunctions2.Linear, value => log.Add("a" + (float)value * 2), false),
                new FloatTween(0.5f, 1f, 0f, EaseFunctions2.Linear, value => log.Add("b" + (float)value * 2), false)
            }, false);
            group.add(() => log.Add("step"));
            group.SetCallback(() => log.Add("done"));
            TweenManager.addTween(group);

            for (int i = 0; i < 6; i++)
                frame(0.25f);

            // The two half-second tweens log value * 2 each quarter second: a goes 0 to 1 (a1,
            // a2), then b goes 1 to 0 (b1, b0); the added action and the completion callback
            // follow within the six frames.
            Assert.Equal(new[] { "a1", "a2", "b1", "b0", "step", "done" }, log);
            Assert.False(TweenManager.isTweenRunning(group));
        }

        [Fact]
        public void LoopedGroupStartsOverAndNeverCompletes()
        {
            var values = new List<float>();
            // With a null ease the values follow a straight line; looping starts over, so after 1
            // the next frame reports 0.5 again, and the group is never completed.
            ITweener group = new TweenGroup(new FloatTween(0.5f, 0f, 1f, null, value => values.Add((float)value), false), false).Play(true);
            TweenManager.addTween(group);

            for (int i = 0; i < 5; i++)
                frame(0.25f);
            TweenManager.removeTween(group);

            Assert.Equal(new[] { 0.5f, 1f, 0.5f, 1f, 0.5f }, values);
            Assert.False(group.IsCompleted());
        }

        [Fact]
        public void RemovedTweenStaysWhereItWasAndRunsOnWhenAddedAgain()
        {
            float last = -1f;
            var tween = new FloatTween(1f, 0f, 1f, null, value => last = (float)value, false);
            TweenManager.addTween(tween);
            frame(0.25f);
            // Removing keeps the tween's elapsed time: the frame while it is out does not move it,
            // and adding it back continues from 0.25 to 0.5 instead of starting over.
            TweenManager.removeTween(tween);
            frame(0.25f);
            Assert.Equal(0.25f, last);

            TweenManager.addTween(tween);
            frame(0.25f);
            Assert.Equal(0.5f, last);
            TweenManager.removeTween(tween);
        }

        [Fact]
        public void UnloadingALevelDestroysOnlyGameplayTweens()
        {
            // The last constructor argument marks gameplay tweens; destroyGameplayTweens drops
            // only those, without running their completion callback.
            var gameplay = new FloatTween(1f, 0f, 1f, null, null, true);
            var menu = new FloatTween(1f, 0f, 1f, null, null, false);
            bool called = false;
            gameplay.SetCallback(() => called = true);
            TweenManager.addTween(gameplay);
            TweenManager.addTween(menu);

            TweenManager.destroyGameplayTweens();

            Assert.False(TweenManager.isTweenRunning(gameplay));
            Assert.False(called);
            Assert.True(TweenManager.isTweenRunning(menu));
            TweenManager.removeTween(menu);
        }

        [Fact]
        public void TweenSavedBySerializerAndLoadedBackBehavesTheSame()
        {
            Transform cube = new GameObject("cube").transform;
            Transform copy = new GameObject("copy").transform;
            var saved = new TweenGroup(new ITweener[]
            {
                new FloatTween(0.5f, 0f, 4f, EaseExponential.Standard, new TransformSetPositionX(cube).ApplyTarget, false),
                new FloatTween(0.5f, 1f, 2f, EaseFunctions2.QuadInOut, new TransformSetScaleY(cube).ApplyTarget, false)
            }, false);
            string name = "TweenTests-" + Path.GetRandomFileName();
            // The group is written to Assets/Resources/Tweens/<name>.txt and loaded back by its
            // resource path bound to the copy transform; the file is deleted even if loading
            // fails.
            TweenSerializer.SaveTween(saved, name);
            ITweener loaded;
            try
            {
                loaded = TweenSerializer.LoadTween("Tweens/" + name, copy);
            }
            finally
            {
                File.Delete("Assets/Resources/Tweens/" + name + ".txt");
            }
            TweenManager.addTween(saved);
            TweenManager.addTween(loaded);

            // Original and copy run side by side and must match every frame; the two half-second
            // tweens last one second, so after five frames both sit at their end values.
            for (int i = 0; i < 5; i++)
            {
                frame(0.25f);
                Assert.Equal(cube.position.x, copy.position.x);
                Assert.Equal(cube.localScale.y, copy.localScale.y);
            }
            Assert.Equal(4f, copy.position.x);
            Assert.Equal(2f, copy.localScale.y);
            Assert.True(loaded.IsCompleted());
        }

        [Fact]
        public void BenchListsEaseGroupsWhoseFunctionsAllBecomeInterpolateFunctions()
        {
            var names = new List<string>();
            foreach (Type group in EaseRegistry.easeTypelist)
            {
                names.Add(group.Name);
                foreach (var ease in group.GetMethods())
                    if (ease.IsStatic)
                        Delegate.CreateDelegate(typeof(InterpolateFunction), ease);
            }
            names.Sort();
            Assert.Equal(new[] { "EaseExponential", "EaseFunctions", "EaseFunctions2" }, names);
        }
    }
}
