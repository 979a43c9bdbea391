/*
 * Refers to a blob stored as a file in the owning table's directory, named by an id with a .blob
 * extension. One constructor wraps an existing id. The other makes a new id from a GUID and copies
 * a stream into a new file. Streams opened on the file are registered with the table, and Delete
 * has the table close them before the file is removed.
 */
using System;
using System.IO;
using Hooks;

namespace Contracts
{
	internal class BlobHandle
	{
		private Table _table;

		private string _id;

		internal BlobHandle(Table table, string id)
		{
			_table = table;
			_id = id;
		}

		internal BlobHandle(Table table, Stream stream)
		{
			_table = table;
			_id = Guid.NewGuid().ToString();
			// FileMode.CreateNew throws if a file with this name already exists.
			Stream stream2 = File.Open(GetFilePath(), FileMode.CreateNew, FileAccess.ReadWrite);
			try
			{
				// WriteTo writes a MemoryStream's whole contents whatever its current position,
				// and the early return still runs the finally block.
				if (stream is MemoryStream)
				{
					((MemoryStream) stream).WriteTo(stream2);
					return;
				}
				// Other streams are rewound when they can seek and are then copied in 16 KB chunks
				// until Read returns 0.
				if (stream.CanSeek)
				{
					stream.Seek(0L, SeekOrigin.Begin);
				}
				int num = 16384;
				byte[] array = new byte[num];
				while (true)
				{
					int num2 = stream.Read(array, 0, num);
					if (num2 == 0)
					{
						break;
					}
					stream2.Write(array, 0, num2);
				}
			}
			finally
			{
				// Both streams are closed even if copying throws, and this includes the caller's
				// input stream.
				stream.Close();
				stream2.Close();
			}
		}

		internal void Delete()
		{
			// Registered streams are closed first, because the file stays open while they are.
			_table.CloseBlobStreams(_id);
			try
			{
				// Any failure to delete the file is swallowed.
				File.Delete(GetFilePath());
			}
			catch (Exception)
			{
			}
		}

		internal string GetId()
		{
			return _id;
		}

		private string GetFilePath()
		{
			return Path.Combine(_table.GetDirectory(), _id + ".blob");
		}

		public Stream OpenStream()
		{
			// FileShare.ReadWrite lets several streams on the same blob be open at the same time.
			Stream stream = File.Open(GetFilePath(), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
			_table.RegisterBlobStream(_id, stream);
			return stream;
		}
	}
}
