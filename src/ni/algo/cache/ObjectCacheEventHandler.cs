using System;
using ni.algo.graph;

namespace ni.algo.cache
{
/*
* Delegate to declare eventhandler for Cache
* Used when element has been created
* Used when element has been popped from pool
* Used when element has been pushed into pool
*/
public delegate void ObjectCacheEventHandler( object sender, ObjectCacheEventArgs e );
}
