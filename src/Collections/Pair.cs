/*
 * Holds two values of possibly different types, fixed at construction and read back through two
 * getters.
 */
namespace Collections
{
    public class Pair<A, B>
    {
        private readonly A myFirst;
        private readonly B mySecond;

        public Pair(A first, B second)
        {
            myFirst = first;
            mySecond = second;
        }

        public A getFirst()
        {
            return myFirst;
        }

        public B getSecond()
        {
            return mySecond;
        }
    }
}
