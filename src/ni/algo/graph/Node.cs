using System.Collections.Generic;

namespace ni.algo.graph
{
    /// <summary>
    ///     A graph node: a value, the nodes it links to, and the marks a wave search leaves on it.
    /// </summary>
    public class Node<T>
    {
        private readonly T myValue;
        private readonly List<Node<T>> myChildren = new List<Node<T>>();

        internal int myWaveCost = int.MaxValue;
        internal Node<T> myWavePrev;

        public Node(T value)
        {
            myValue = value;
        }

        public T getValue()
        {
            return myValue;
        }

        public List<Node<T>> getChildren()
        {
            return myChildren;
        }

        public void linkBiDirection(Node<T> other)
        {
            myChildren.Add(other);
            other.myChildren.Add(this);
        }

        internal void clearState()
        {
            myWaveCost = int.MaxValue;
            myWavePrev = null;
        }
    }
}
