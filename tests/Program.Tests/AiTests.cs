using System.Collections.Generic;
using System.Linq;
using ni.algo.graph;
using Xunit;

namespace Program.Tests
{
    public class AiTests
    {
        private static Graph<string> chainWithShortcut()
        {
            // a-b-c-d, and a-e-d beside it
            var graph = new Graph<string>();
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
            graph.clearNodeStates();
            var result = WaveSearch<string>.findPath(graph.getNode(from), graph.getNode(to), cost, new List<Node<string>>());
            return result == null ? null : string.Join("", result.Select(n => n.getValue()));
        }

        [Fact]
        public void WaveSearchFindsTheCheapestPathAndGoesAroundCostlyNodes()
        {
            var graph = chainWithShortcut();
            Assert.Equal("aed", path(graph, "a", "d", s => 1));
            // a blocked spot costs 10000, as WorkerBaseFeature weighs it: the long way round wins
            Assert.Equal("abcd", path(graph, "a", "d", s => s == "e" ? 10000 : 1));
        }

        [Fact]
        public void WaveSearchFindsNoPathToAnUnlinkedNode()
        {
            var graph = chainWithShortcut();
            Assert.Null(path(graph, "a", "lonely", s => 1));
            Assert.Null(path(graph, "a", "missing", s => 1));
        }
    }
}
