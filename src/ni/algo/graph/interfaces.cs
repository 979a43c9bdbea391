using System.Collections.Generic;


namespace ni.algo.graph
{
/// <summary>
/// Supplies the children of a node, so traversal does not depend on how edges are stored.
/// </summary>
public interface SubNodesGetter<TValue>
{
List<Node<TValue>> getSubNodes( Node<TValue> node );
}

/**
 * Interface for node value processors (something to execute for start node)
 */
public interface INodeProcessor<TValue>
{
void processNode( Node<TValue> node );
void visitNodeFromPrimArray( Node<TValue> node );  
}

}
