/*
 * Writes a string with BinaryWriter's length-prefixed format and reads it back wrapped in a
 * StringKey for index use.
 */
using System.IO;
using Contracts;
using Hooks;

namespace EditorEvents
{
	internal class StringCodec : ColumnCodec
	{
		public StringCodec()
		{
		}

		public override IndexKey ReadValue(BinaryReader reader)
		{
			return new CameraEffects.StringKey(reader.ReadString());
		}

		public override void WriteValue(BinaryWriter writer, object value)
		{
			// A non-string value makes the cast throw.
			writer.Write((string) value);
		}
	}
}
