/*
 * Holds the nodes in the order they were added. Links live on the nodes themselves, and
 * clearNodeStates resets the marks that a wave search leaves on them.
 */
using System.Collections.Generic;

namespace ni.algo.graph
{
    public class Graph<T>
    {
        private readonly List<Node<T>> myNodes = new List<Node<T>>();

        public Node<T> addNode(T value)
        {
            Node<T> node = new Node<T>(value);
            myNodes.Add(node);
            return node;
        }

        public Node<T> getNode(int index)
        {
            return myNodes[index];
        }

        /// <summary>The node holding the value, or null.</summary>
        public Node<T> getNode(T value)
        {
            // Linear scan with the default equality comparer, so when values repeat, the first
            // node added wins.
            for (int i = 0; i < myNodes.Count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(myNodes[i].getValue(), value))
                {
                    return myNodes[i];
                }
            }
            return null;
        }

        public int getNodesCount()
        {
            return myNodes.Count;
        }

        /// <summary>Forgets the marks of the last search; to call before each one.</summary>
        public void clearNodeStates()
        {
            for (int i = 0; i < myNodes.Count; i++)
            {
                myNodes[i].clearState();
            }
        }

        public void clear()
        {
            // Only this graph's list is emptied; the links stay on the nodes.
            myNodes.Clear();
        }
    }
}
