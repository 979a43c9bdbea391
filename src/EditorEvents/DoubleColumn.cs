/*
 * Double column that stores its value as eight bytes in the row data and uses DoubleCodec and
 * DoubleKey for indexing.
 */
using System.IO;
using Contracts;
using Hooks;
using ni.db;

namespace EditorEvents
{
	internal class DoubleColumn : ColumnBase
	{
		private double _value;

		internal DoubleColumn(Table table, string name, int version) : base(table, name, version)
		{
		}

		public override object GetValue()
		{
			return _value;
		}

		public override void SetValue(object value)
		{
			// Null becomes 0.0, and since the cast is an unboxing, only a boxed double is
			// accepted.
			if (value == null)
			{
				value = 0.0;
			}
			_value = (double) value;
		}

		public override void ReadValue(BinaryReader reader)
		{
			_value = reader.ReadDouble();
		}

		public override object WriteValue(BinaryWriter writer)
		{
			writer.Write(_value);
			return _value;
		}

		public override ColumnCodec CreateCodec()
		{
			return new DoubleCodec();
		}

		public override IResourceProvider CreateDataValue()
		{
			return new Editor.DoubleKey();
		}

		public override ColumnType GetColumnType()
		{
			return ColumnType.Double;
		}
	}
}
