using System;
using System.Collections.Generic;

namespace ni.algo.graph
{
    /// <summary>
    ///     Cheapest path between two nodes of a graph whose node states are cleared: a wave spreads from
    ///     the start, each step paying the cost of the node it enters.
    /// </summary>
    public static class WaveSearch<T>
    {
        /// <summary>Appends the path (start to finish, both included) to result and returns it; null when unreachable.</summary>
        public static List<Node<T>> findPath(Node<T> start, Node<T> finish, Func<T, int> cost, List<Node<T>> result)
        {
            if (start == null || finish == null)
            {
                return null;
            }

            List<Node<T>> wave = new List<Node<T>>();
            start.myWaveCost = 0;
            wave.Add(start);
            while (wave.Count > 0)
            {
                int cheapest = 0;
                for (int i = 1; i < wave.Count; i++)
                {
                    if (wave[i].myWaveCost < wave[cheapest].myWaveCost)
                    {
                        cheapest = i;
                    }
                }

                Node<T> node = wave[cheapest];
                wave.RemoveAt(cheapest);
                if (node == finish)
                {
                    break;
                }

                List<Node<T>> children = node.getChildren();
                for (int i = 0; i < children.Count; i++)
                {
                    Node<T> child = children[i];
                    int childCost = node.myWaveCost + cost(child.getValue());
                    if (childCost < child.myWaveCost)
                    {
                        if (child.myWaveCost == int.MaxValue)
                        {
                            wave.Add(child);
                        }
                        child.myWaveCost = childCost;
                        child.myWavePrev = node;
                    }
                }
            }

            if (finish.myWaveCost == int.MaxValue)
            {
                return null;
            }

            int first = result.Count;
            for (Node<T> node = finish; node != start; node = node.myWavePrev)
            {
                result.Insert(first, node);
            }
            result.Insert(first, start);
            return result;
        }
    }
}
