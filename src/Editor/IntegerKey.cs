/*
 * An int key: LoadAsset unboxes the given object into one, and LoadDefault gives a zero key.
 */
using Contracts;
using Hooks;

namespace Editor
{
	internal class IntegerKey : IndexKey, IResourceProvider
	{
		private int _value;

		public IntegerKey()
		{
		}

		public IntegerKey(int value)
		{
			_value = value;
		}

		public override object GetValue()
		{
			return _value;
		}

		public IndexKey LoadAsset(object key)
		{
			// Throws unless key holds a boxed int.
			return new IntegerKey((int) key);
		}

		public IndexKey LoadDefault()
		{
			return new IntegerKey();
		}
	}
}
