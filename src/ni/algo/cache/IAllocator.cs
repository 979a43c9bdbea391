/*
 * Contract for a single allocate call that receives an element as object.
 */
namespace ni.algo.cache
{
public interface IAllocator
{
void allocate( object element );
}
}
