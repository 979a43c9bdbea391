using UnityEngine;
using ni.utils.str;

namespace ni.ai.b3
{
public interface IActor
{
/* Add steering desire to be applied
 * @param direction to be applied
 */
    void addSteerDirection( Vector3 direction );

    /// <summary>
    /// Takes a direction, not a point as setTarget does.
    /// </summary>
    void lookAt( Vector3 direction );

/* Gets Position of the actor in space
 * @return actor's position
 */
    Vector3 getPosition();

/* Gets target of the actor
 * @return actor's target
 */
    Vector3 getTarget();

/* Sets target for the actor
 * @param target which actor will target to
 */
    void setTarget( Vector3 target );
}

/// <summary>
/// Resolves behaviour tree nodes by Str key.
/// </summary>
public interface ILookupTable
{
    Node GetNode( Str key );
}

/// <summary>
/// Nodes in this tree return Running while they wait, and they are called again later.
/// </summary>
public enum NodeResult
{
    Success,
    Failure,
    Running
}
}
