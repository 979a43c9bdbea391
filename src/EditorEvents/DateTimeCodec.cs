/*
 * Writes a DateTime as its 64-bit tick count and reads it back wrapped in a DateTimeKey for index
 * keys.
 */
using System.IO;
using Contracts;
using Hooks;
using System;

namespace EditorEvents
{
	internal class DateTimeCodec : ColumnCodec
	{
		public DateTimeCodec()
		{
		}

		public override IndexKey ReadValue(BinaryReader reader)
		{
			return new CameraEffects.DateTimeKey(new DateTime(reader.ReadInt64()));
		}

		public override void WriteValue(BinaryWriter writer, object value)
		{
			// The value must be a boxed DateTime, or this cast throws.
			DateTime date = (DateTime) value;
			writer.Write(date.Ticks);
		}
	}
}
