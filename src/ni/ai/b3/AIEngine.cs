using Collections;
using ni.utils.str;

namespace ni.ai.b3
{
    /// <summary>
    ///     The behaviour trees by name. Each entity runs one in its brain (BrainComponent.myBrain),
    ///     which the BrainSystem has think every frame.
    /// </summary>
    public class AIEngine : ILookupTable
    {
        private static readonly KeyValueMap<Str, Node> myBTrees = new KeyValueMap<Str, Node>();

        /// <summary>The trees as a lookup table, for nodes that switch a brain to another tree (SetB3).</summary>
        public static readonly ILookupTable myLookupTable = new AIEngine();

        public static void addBTree(Str name, Node root)
        {
            myBTrees.set(name, root);
        }

        public static Node getBTree(Str name)
        {
            return myBTrees.get(name);
        }

        public Node GetNode(Str key)
        {
            return getBTree(key);
        }
    }
}
