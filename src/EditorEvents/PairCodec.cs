/*
 * Codec for a compound key made of two parts, each written and read by its own codec.
 */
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

		public override IndexKey ReadValue(BinaryReader reader)
		{
			// The primary part is read before the secondary, the same order WriteValue writes
			// them, and the two are joined into a CompoundKey.
			IndexKey primary = _primary.ReadValue(reader);
			IndexKey secondary = _secondary.ReadValue(reader);
			return new CameraEffects.CompoundKey(new Contracts.KeyPair(primary, secondary));
		}

		public override void WriteValue(BinaryWriter writer, object value)
		{
			// The value must be a KeyPair; each part's GetValue result goes to the codec for that
			// part.
			_primary.WriteValue(writer, ((Contracts.KeyPair) value)._primary.GetValue());
			_secondary.WriteValue(writer, ((Contracts.KeyPair) value)._secondary.GetValue());
		}
	}
}
