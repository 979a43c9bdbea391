using System.IO;
using Hooks;

namespace Contracts
{
	internal abstract class ColumnCodec
	{
		public abstract tb ReadValue(BinaryReader reader);

		public abstract void WriteValue(BinaryWriter writer, object value);
	}
}
