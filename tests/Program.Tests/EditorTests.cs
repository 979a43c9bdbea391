using System.Reflection;
using Tweening;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class EditorTests
    {
        [Fact]
        public void TweenBenchPlaysItsTweenOnTheCubeFrameByFrameThenPutsTheCubeBack()
        {
            var cube = new GameObject("cube");
            cube.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var bench = new GameObject("bench").AddComponent<TweenEditor>();
            bench.cube = cube.transform;
            PlayerLoop.Frame(1f / 60f);
            Assert.Contains("Current Chain Length: 0", PlayerLoop.guiLabels);

            typeof(TweenEditor).GetMethod("playTempTween", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bench, null);
            Assert.Equal(-10f, cube.transform.position.x);
            for (int i = 0; i < 60; i++)
                PlayerLoop.Frame(1f / 60f);
            Assert.InRange(cube.transform.position.x, -1f, 1f);
            for (int i = 0; i < 62; i++)
                PlayerLoop.Frame(1f / 60f);
            Assert.Equal(-10f, cube.transform.position.x);
            Object.DestroyImmediate(bench.gameObject);
            Object.DestroyImmediate(cube);
        }
    }
}
