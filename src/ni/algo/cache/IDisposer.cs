/*
 * Contract for a single dispose call that receives the object to dispose.
 */
namespace ni.algo.cache
{
public interface IDisposer
{
void dispose( object obj );
}
}
