/*
 * Column whose value is a BlobHandle. Only the blob's id string is written to the row data, and
 * reading builds a new handle on the same table from that id. It supplies no codec or key object
 * and returns null for both.
 */
using System.IO;
using Contracts;
using Hooks;
using ni.db;

namespace EditorEvents
{
	internal class BlobColumn : ColumnBase
	{
		private BlobHandle _value;
		private Table _table;

		internal BlobColumn(Table table, string name, int version) : base(table, name, version)
		{
			_table = table;
		}

		public override object GetValue()
		{
			return _value;
		}

		public override void SetValue(object value)
		{
			// A null value is ignored and leaves the previous handle in place.
			if (value != null)
			{
				_value = (BlobHandle) value;
			}
		}

		/// <summary>
		/// This hides ColumnBase.GetName, so through a BlobColumn reference it deletes the blob's
		/// file instead of returning a name.
		/// </summary>
		public new void GetName()
		{
			_value.Delete();
		}

		public override void ReadValue(BinaryReader reader)
		{
			string id = reader.ReadString();
			_value = new BlobHandle(_table, id);
		}

		public override object WriteValue(BinaryWriter writer)
		{
			writer.Write(_value.GetId());
			return _value;
		}

		public override ColumnCodec CreateCodec()
		{
			return null;
		}

		public override IResourceProvider CreateDataValue()
		{
			return null;
		}

		public override ColumnType GetColumnType()
		{
			return ColumnType.BLOB;
		}
	}
}
