/*
 * Wraps a DateTime as an index key; LoadAsset wraps a given boxed DateTime, and LoadDefault one
 * holding default(DateTime).
 */
using System;
using Contracts;
using Hooks;

namespace CameraEffects
{
	internal class DateTimeKey : IndexKey, IResourceProvider
	{
		private DateTime _value;

		public DateTimeKey()
		{
		}

		public DateTimeKey(DateTime value)
		{
			_value = value;
		}

		public override object GetValue()
		{
			return _value;
		}

		public IndexKey LoadAsset(object key)
		{
			// Unboxing throws when the key is null or not a DateTime.
			return new DateTimeKey((DateTime) key);
		}

		public IndexKey LoadDefault()
		{
			return new DateTimeKey();
		}
	}
}
