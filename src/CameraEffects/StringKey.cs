/*
 * Wraps a string as an index key; the parameterless constructor and LoadDefault keep the empty
 * string, and LoadAsset casts its key to string.
 */
using Contracts;
using Hooks;

namespace CameraEffects
{
	internal class StringKey : IndexKey, IResourceProvider
	{
		private string _value = string.Empty;

		public StringKey()
		{
		}

		public StringKey(string value)
		{
			_value = value;
		}

		public override object GetValue()
		{
			return _value;
		}

		public IndexKey LoadAsset(object key)
		{
			return new StringKey((string) key);
		}

		public IndexKey LoadDefault()
		{
			return new StringKey();
		}
	}
}
