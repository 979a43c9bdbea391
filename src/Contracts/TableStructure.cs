using System.IO;

namespace Contracts
{
	/// <summary>
	/// The column definitions of a table, written at the head of its file.
	/// </summary>
	internal class TableStructure
	{
		private ColumnDefinition[] _columns;

		internal TableStructure(params ColumnDefinition[] columns)
		{
			// The array is kept as given, not copied, so later changes to the caller's array show
			// here.
			_columns = columns;
		}

		internal TableStructure(BinaryReader reader)
		{
			// The count is read as an Int32 before the definitions, matching Serialize.
			_columns = new ColumnDefinition[reader.ReadInt32()];
			for (int i = 0; i < _columns.Length; i++)
			{
				_columns[i] = new ColumnDefinition(reader);
			}
		}

		internal ColumnDefinition[] GetColumns()
		{
			return _columns;
		}

		internal void Serialize(BinaryWriter writer)
		{
			writer.Write(_columns.Length);
			foreach (ColumnDefinition column in _columns)
			{
				column.Serialize(writer);
			}
		}
	}
}
