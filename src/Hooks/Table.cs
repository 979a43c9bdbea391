using System.Collections.Generic;
using System.IO;
using Contracts;

namespace Hooks
{
	/// <summary>
	/// A table of typed columns kept in one file of a folder: its version, its structure, then the rows, each
	/// value written and read by its column. BLOB values are files beside it (see <see cref="BlobHandle"/>).
	/// </summary>
	internal class Table
	{
		private const int VERSION = 1;

		private string _dir;

		private string _path;

		private int _version = VERSION;

		private TableStructure _structure;

		private ColumnBase[] _columns;

		private List<Record> _rows = new List<Record>();

		private Dictionary<string, List<Stream>> _blobStreams = new Dictionary<string, List<Stream>>();

		/// <summary>
		/// Opens the table kept in the file <paramref name="name"/>.tbl of the folder, or creates it with the structure.
		/// </summary>
		internal Table(string dir, string name, TableStructure structure)
		{
			_dir = dir;
			_path = Path.Combine(dir, name + ".tbl");
			if (!File.Exists(_path))
			{
				_structure = structure;
				CreateColumns();
				Flush();
				return;
			}
			using (BinaryReader reader = new BinaryReader(File.OpenRead(_path)))
			{
				_version = reader.ReadInt32();
				_structure = new TableStructure(reader);
				CreateColumns();
				int count = reader.ReadInt32();
				for (int row = 0; row < count; row++)
				{
					object[] values = new object[_columns.Length];
					for (int i = 0; i < _columns.Length; i++)
					{
						_columns[i].ReadValue(reader);
						values[i] = _columns[i].GetValue();
					}
					_rows.Add(new Record(this, values));
				}
			}
		}

		private void CreateColumns()
		{
			ColumnDefinition[] definitions = _structure.GetColumns();
			_columns = new ColumnBase[definitions.Length];
			for (int i = 0; i < definitions.Length; i++)
			{
				_columns[i] = definitions[i].CreateColumn(this, definitions[i].GetName());
			}
		}

		internal int GetVersion()
		{
			return _version;
		}

		internal string GetDirectory()
		{
			return _dir;
		}

		internal int GetColumnIndex(string column)
		{
			for (int i = 0; i < _columns.Length; i++)
			{
				if (_columns[i].GetName() == column)
				{
					return i;
				}
			}
			throw new ResourceException("No column '" + column + "' in " + _path);
		}

		/// <summary>
		/// A new row: it enters the table when it is saved.
		/// </summary>
		internal IRecord NewRecord()
		{
			return new Record(this, new object[_columns.Length]);
		}

		/// <summary>
		/// The rows whose column holds the value and, when a second column is given, whose second column holds the second value.
		/// </summary>
		internal ResultSet SelectWhere(string column, object value, string secondColumn, object secondValue)
		{
			int index = GetColumnIndex(column);
			int secondIndex = secondColumn == null ? -1 : GetColumnIndex(secondColumn);
			ResultSet result = new ResultSet();
			foreach (Record row in _rows)
			{
				if (Equals(row.GetValue(index), value) && (secondIndex < 0 || Equals(row.GetValue(secondIndex), secondValue)))
				{
					result.Add(row);
				}
			}
			return result;
		}

		internal IRecord FindFirst(string column, object value)
		{
			ResultSet result = SelectWhere(column, value, null, null);
			return result.Count > 0 ? result[0] : null;
		}

		internal ResultSet SelectAll()
		{
			ResultSet result = new ResultSet();
			result.AddRange(_rows);
			return result;
		}

		internal void Save(Record row)
		{
			if (!_rows.Contains(row))
			{
				_rows.Add(row);
			}
			Flush();
		}

		internal void Delete(Record row)
		{
			_rows.Remove(row);
			Flush();
		}

		private void Flush()
		{
			using (BinaryWriter writer = new BinaryWriter(File.Create(_path)))
			{
				writer.Write(_version);
				_structure.Serialize(writer);
				writer.Write(_rows.Count);
				foreach (Record row in _rows)
				{
					for (int i = 0; i < _columns.Length; i++)
					{
						_columns[i].SetValue(row.GetValue(i));
						_columns[i].WriteValue(writer);
					}
				}
			}
		}

		/// <summary>
		/// Keeps a stream opened over a BLOB file, to be closed when the BLOB is deleted or the table closed.
		/// </summary>
		internal void RegisterBlobStream(string id, Stream stream)
		{
			List<Stream> streams;
			if (!_blobStreams.TryGetValue(id, out streams))
			{
				streams = new List<Stream>();
				_blobStreams.Add(id, streams);
			}
			streams.Add(stream);
		}

		internal void CloseBlobStreams(string id)
		{
			List<Stream> streams;
			if (_blobStreams.TryGetValue(id, out streams))
			{
				foreach (Stream stream in streams)
				{
					stream.Close();
				}
				_blobStreams.Remove(id);
			}
		}

		internal void Close()
		{
			foreach (string id in new List<string>(_blobStreams.Keys))
			{
				CloseBlobStreams(id);
			}
		}
	}
}
