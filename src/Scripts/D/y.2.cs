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

		public override tb ReadValue(BinaryReader reader)
		{
			return new CameraEffects.tc(reader.ReadString());
		}

		public override void WriteValue(BinaryWriter writer, object value)
		{
			writer.Write((string) value);
		}
	}
}
