/*
 * Abstract pair of operations that write a raw column value to a binary stream and read it back as
 * an IndexKey.
 */
using System.IO;
using Hooks;

namespace Contracts
{
	internal abstract class ColumnCodec
	{
		public abstract IndexKey ReadValue(BinaryReader reader);

		public abstract void WriteValue(BinaryWriter writer, object value);
	}
}
