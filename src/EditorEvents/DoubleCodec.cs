/*
 * Writes a double as eight bytes and reads it back wrapped in a DoubleKey for index use.
 */
using System.IO;
using Contracts;
using Hooks;

namespace EditorEvents
{
	internal class DoubleCodec : ColumnCodec
	{
		public DoubleCodec()
		{
		}

		public override IndexKey ReadValue(BinaryReader reader)
		{
			return new Editor.DoubleKey(reader.ReadDouble());
		}

		public override void WriteValue(BinaryWriter writer, object value)
		{
			// This is an unboxing cast, so only a boxed double works; a boxed int or float throws.
			writer.Write((double) value);
		}
	}
}
