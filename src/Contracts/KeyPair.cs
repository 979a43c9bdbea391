using Hooks;

namespace Contracts
{
	/// <summary>
	/// Two keys of two columns kept as one compound value.
	/// </summary>
	internal class KeyPair
	{
		/// <summary>
		/// Both fields are writable, so either key can be replaced after creation.
		/// </summary>
		internal IndexKey _primary;

		internal IndexKey _secondary;

		internal KeyPair(IndexKey primary, IndexKey secondary)
		{
			_primary = primary;
			_secondary = secondary;
		}
	}
}
