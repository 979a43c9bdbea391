using System.IO;
using Contracts;
using Hooks;

namespace EditorEvents
{
	internal class PairCodec : ColumnCodec
	{
		private ColumnCodec _primary;
		private ColumnCodec _secondary;

		public PairCodec(ColumnCodec primary, ColumnCodec secondary)
		{
			_primary = primary;
			_secondary = secondary;
		}

		public override tb ReadValue(BinaryReader reader)
		{
			tb primary = _primary.ReadValue(reader);
			tb secondary = _secondary.ReadValue(reader);
			return new CameraEffects.B(new Contracts.o(primary, secondary));
		}

		public override void WriteValue(BinaryWriter writer, object value)
		{
			_primary.WriteValue(writer, ((Contracts.o) value)._primary.a());
			_secondary.WriteValue(writer, ((Contracts.o) value)._secondary.a());
		}
	}
}
