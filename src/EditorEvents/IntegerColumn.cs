/*
 * Integer column that stores its value as four bytes in the row data and uses IntegerCodec and
 * IntegerKey for indexing.
 */
using System.IO;
using Contracts;
using Hooks;
using ni.db;

namespace EditorEvents
{
	internal class IntegerColumn : ColumnBase
	{
		private int _value;

		internal IntegerColumn(Table table, string name, int version) : base(table, name, version)
		{
		}

		public override object GetValue()
		{
			return _value;
		}

		public override void SetValue(object value)
		{
			// Null becomes 0, and since the cast is an unboxing, only a boxed int is accepted.
			if (value == null)
			{
				value = 0;
			}
			_value = (int) value;
		}

		public override void ReadValue(BinaryReader reader)
		{
			_value = reader.ReadInt32();
		}

		public override object WriteValue(BinaryWriter writer)
		{
			writer.Write(_value);
			return _value;
		}

		public override ColumnCodec CreateCodec()
		{
			return new IntegerCodec();
		}

		public override IResourceProvider CreateDataValue()
		{
			return new Editor.IntegerKey();
		}

		public override ColumnType GetColumnType()
		{
			return ColumnType.Integer;
		}
	}
}
