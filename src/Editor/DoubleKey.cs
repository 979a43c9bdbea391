/*
 * Wraps a double as an index key; LoadAsset unboxes its argument as double, so null or another
 * boxed type throws.
 */
using Contracts;
using Hooks;

namespace Editor
{
	internal class DoubleKey : IndexKey, IResourceProvider
	{
		private double _value;

		public DoubleKey()
		{
		}

		public DoubleKey(double value)
		{
			_value = value;
		}

		public override object GetValue()
		{
			return _value;
		}

		public IndexKey LoadAsset(object key)
		{
			return new DoubleKey((double) key);
		}

		public IndexKey LoadDefault()
		{
			return new DoubleKey();
		}
	}
}
