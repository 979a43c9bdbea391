using System;
using System.Collections.Generic;
using System.IO;
using CameraEffects;
using ni.tween.ease;
using Tweening;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class TweenBenchAndEffectTests
    {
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

            for (int i = 0; i < 5; i++)
            {
                TweenTests.frame(0.25f);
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

        [Fact]
        public void CameraEffectCarriesItsParametersToItsShadersMaterial()
        {
            var blur = new GameObject("camera").AddComponent<GaussianBlurEffect>();
            blur._Radius = 12f;
            blur.updateShader();

            Assert.Equal("VellaLio/Blur/GaussianBlur", blur.material.shader.name);
            Assert.Equal(12f, blur.material.GetFloat(Shader.PropertyToID("_Radius")));
        }
    }
}
