/*
 * Writes an int as four bytes and reads it back wrapped in an IntegerKey for index use.
 */
using System.IO;
using Contracts;
using Hooks;

namespace EditorEvents
{
	internal class IntegerCodec : ColumnCodec
	{
		public IntegerCodec()
		{
		}

		public override IndexKey ReadValue(BinaryReader reader)
		{
			return new Editor.IntegerKey(reader.ReadInt32());
		}

		public override void WriteValue(BinaryWriter writer, object value)
		{
			// This is an unboxing cast, so only a boxed int works; a boxed long or double throws.
			writer.Write((int) value);
		}
	}
}
