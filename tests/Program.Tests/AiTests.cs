/*
 * Checks the graph wave search and the behaviour-tree nodes. chainWithShortcut builds one small
 * graph, and path searches it, turning the nodes found into a string or giving null when there is
 * no path. Step is a scripted leaf. The tree tests build Sequences of Steps, call think on a
 * Blackboard, and read each Step's run counter to see which leaves each pass reached.
 */
using System.Collections.Generic;
using System.Linq;
using EditorEvents;
using ni.ai.b3;
using ni.ai.b3.nodes;
using ni.algo.graph;
using ni.utils.str;
using rescueteam.ai;
using Xunit;

namespace Program.Tests
{
    public class AiTests
    {
        private static Graph<string> chainWithShortcut()
        {
            // a-b-c-d, and a-e-d beside it
            var graph = new Graph<string>();
            // lonely gets no links, so it is in the graph but cannot be reached.
            foreach (var name in new[] { "a", "b", "c", "d", "e", "lonely" })
                graph.addNode(name);
            graph.getNode("a").linkBiDirection(graph.getNode("b"));
            graph.getNode("b").linkBiDirection(graph.getNode("c"));
            graph.getNode("c").linkBiDirection(graph.getNode("d"));
            graph.getNode("a").linkBiDirection(graph.getNode("e"));
            graph.getNode("e").linkBiDirection(graph.getNode("d"));
            return graph;
        }

        private static string path(Graph<string> graph, string from, string to, System.Func<string, int> cost)
        {
            // One graph is searched several times in a test, so the states left by the previous
            // search are cleared first.
            graph.clearNodeStates();
            var result = WaveSearch<string>.findPath(graph.getNode(from), graph.getNode(to), cost, new List<Node<string>>());
            return result == null ? null : string.Join("", result.Select(n => n.getValue()));
        }

        [Fact]
        public void WaveSearchFindsTheCheapestPathGoesAroundCostlyNodesAndFindsNoneToAnUnlinkedNode()
        {
            var graph = chainWithShortcut();
            // With every node costing 1, a-e-d (two steps) beats a-b-c-d (three).
            Assert.Equal("aed", path(graph, "a", "d", s => 1));
            // a blocked spot costs 10000, as WorkerBaseFeature weighs it: the long way round wins
            Assert.Equal("abcd", path(graph, "a", "d", s => s == "e" ? 10000 : 1));
            Assert.Null(path(graph, "a", "lonely", s => 1));
            // missing was never added to the graph, and the search still gives no path.
            Assert.Null(path(graph, "a", "missing", s => 1));
        }

        /// <summary>A leaf that gives its results in turn (the last one from then on) and counts its runs.</summary>
        private class Step : Node
        {
            private readonly NodeResult[] myResults;
            public int runs;

            public Step(params NodeResult[] results) : base("step")
            {
                myResults = results;
            }

            public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
            {
                // The counter is read before it grows and is clamped to the last index. With
                // (Running, Success), runs 0, 1 and 2 give Running, Success, Success.
                return myResults[System.Math.Min(runs++, myResults.Length - 1)];
            }
        }

        [Fact]
        public void TreeResumesAtItsRunningNodeButStopThinkStartsItAgain()
        {
            Step first = new Step(NodeResult.Success), wait = new Step(NodeResult.Running, NodeResult.Success), last = new Step(NodeResult.Success);
            var brain = new Blackboard(null, new Sequence("work", first, wait, last));
            brain.think();
            brain.think();
            // Pass 1: first succeeds and wait is Running, so the sequence stops (1, 1, 0). Pass 2
            // resumes at wait without running first again: wait succeeds, then last runs (1, 2,
            // 1).
            Assert.Equal(new[] { 1, 2, 1 }, new[] { first.runs, wait.runs, last.runs });
            brain.think();
            // The sequence has finished, so the next pass starts over from first.
            Assert.Equal(2, first.runs);

            Step look = new Step(NodeResult.Success), never = new Step(NodeResult.Success);
            brain.setRootTask(new Sequence("lookForWork", look, new StopThink(), never));
            brain.think();
            // StopThink ends each pass after look, so every pass starts again at look and never is
            // not reached.
            brain.think();
            Assert.Equal(2, look.runs);
            Assert.Equal(0, never.runs);
        }

        [Fact]
        public void AlwaysSuccessLetsTheSequenceGoOnAndSetB3SwitchesTheTree()
        {
            Step other = new Step(NodeResult.Success), inner = new Step(NodeResult.Running, NodeResult.Failure), after = new Step(NodeResult.Success);
            AIEngine.addBTree(Str.create("aiTest.other"), other);
            var brain = new Blackboard(null, new Sequence("afterWork",
                new AlwaysSuccess(inner), new SetB3(AIEngine.myLookupTable, Str.create("aiTest.other")), after));
            var runs = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                brain.think();
                // Packs both counters into one number: tens for after, units for other.
                runs.Add(after.runs * 10 + other.runs);
            }
            // Pass 1: inner is Running and the sequence waits (0). Pass 2: inner fails,
            // AlwaysSuccess lets the sequence go on, SetB3 switches the tree, and after still runs
            // in that pass (10). Pass 3: only the new tree, other, runs (11).
            Assert.Equal(new[] { 0, 10, 11 }, runs);
            Assert.Equal(2, inner.runs);
            brain.setRootTask(new SetB3(AIEngine.myLookupTable, Str.create("aiTest.none")));
            // A name never registered with addBTree makes the next think throw.
            Assert.Throws<System.NullReferenceException>(() => brain.think());
        }
    }
}
