/*
 * String column that stores its value length-prefixed in the row data and uses StringCodec and
 * StringKey for indexing.
 */
using System.IO;
using Contracts;
using Hooks;
using ni.db;

namespace EditorEvents
{
	internal class StringColumn : ColumnBase
	{
		private string _value;

		internal StringColumn(Table table, string name, int version) : base(table, name, version)
		{
		}

		public override object GetValue()
		{
			return _value;
		}

		public override void SetValue(object value)
		{
			// Null becomes an empty string, so the column always holds a value.
			if (value == null)
			{
				value = string.Empty;
			}
			_value = (string) value;
		}

		public override void ReadValue(BinaryReader reader)
		{
			_value = reader.ReadString();
		}

		public override object WriteValue(BinaryWriter writer)
		{
			writer.Write(_value);
			return _value;
		}

		public override ColumnCodec CreateCodec()
		{
			return new StringCodec();
		}

		public override IResourceProvider CreateDataValue()
		{
			return new CameraEffects.StringKey();
		}

		public override ColumnType GetColumnType()
		{
			return ColumnType.String;
		}
	}
}
