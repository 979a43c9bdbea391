/*
 * Wraps a KeyPair as an index key; GetValue returns that same KeyPair object.
 */
using Contracts;
using Hooks;

namespace CameraEffects
{
	internal class CompoundKey : IndexKey
	{
		private KeyPair _value;

		public CompoundKey(KeyPair value)
		{
			_value = value;
		}

		public override object GetValue()
		{
			return _value;
		}
	}
}
