/*
 * Object pool for Bits objects, initialised with a size of 2048, that acts as its own creator and
 * allocator: create makes a fresh Bits and allocate clears the Bits it is given.
 */
using ni.algo.cache;
using ni.utils.bits;

namespace EditorEvents
{
	public class BitsPool : ObjectsPool, ICreator, IAllocator
	{
		private const int POOL_SIZE = 2048;

		public BitsPool()
		{
			_init(string.Empty, POOL_SIZE, this, this, null);
		}
		
		public void allocate(object obj)
		{
			((Bits) obj).clear();
		}

		public object create(string allocator)
		{
			return new Bits();
		}

		public object create()
		{
			return new Bits();
		}

		public string getAllocatorName()
		{
			return string.Empty;
		}
	}
}
