/*
 * A row holding one value per column of its table, looked up by column name through the table. A
 * stream passed to Set is wrapped in a BlobHandle, and each Get opens that handle as a stream
 * again. The typed getters just cast Get's result. Save and Delete hand the row to its table, and
 * Delete first deletes each blob the row holds.
 */
using System;
using System.IO;
using Contracts;

namespace Hooks
{
	/// <summary>
	/// A row of a table. A BLOB value is kept as a <see cref="BlobHandle"/> and read as a stream over its file.
	/// </summary>
	internal class Record : IRecord
	{
		private Table _table;

		private object[] _values;

		internal Record(Table table, object[] values)
		{
			_table = table;
			_values = values;
		}

		internal object GetValue(int index)
		{
			return _values[index];
		}

		public object Get(string column)
		{
			object value = _values[_table.GetColumnIndex(column)];
			BlobHandle blob = value as BlobHandle;
			return blob != null ? blob.OpenStream() : value;
		}

		public void Set(string column, object value)
		{
			int index = _table.GetColumnIndex(column);
			if (value is Stream)
			{
				// Deletes the blob already in this column before the new one replaces it.
				DeleteBlob(index);
				value = new BlobHandle(_table, (Stream) value);
			}
			_values[index] = value;
		}

		public string GetString(string column)
		{
			return (string) Get(column);
		}

		public int GetInt(string column)
		{
			return (int) Get(column);
		}

		public Stream GetBlob(string column)
		{
			return (Stream) Get(column);
		}

		public double GetDouble(string column)
		{
			return (double) Get(column);
		}

		public DateTime GetDate(string column)
		{
			return (DateTime) Get(column);
		}

		public void Save()
		{
			_table.Save(this);
		}

		public void Delete()
		{
			for (int i = 0; i < _values.Length; i++)
			{
				DeleteBlob(i);
			}
			_table.Delete(this);
		}

		private void DeleteBlob(int index)
		{
			BlobHandle blob = _values[index] as BlobHandle;
			if (blob != null)
			{
				blob.Delete();
			}
		}
	}
}
