/*
 * Describes a column by name, type and index flag, saves that description to a binary stream and
 * reads it back, and builds the matching ColumnBase subclass for a table. Serialize writes exactly
 * what the reader constructor expects: the name as a string, one type byte, then a boolean index
 * flag.
 */
using System;
using System.IO;
using EditorEvents;
using Hooks;
using ni.db;

namespace Contracts
{
	public class ColumnDefinition
	{
		private string _name;

		private ColumnType _type;

		private bool _indexPresent;

		internal ColumnDefinition(BinaryReader reader)
		{
			_name = reader.ReadString();
			// Any type byte is accepted here; an unknown value only causes a NotSupportedException
			// later, when a column is created from it.
			_type = (ColumnType) reader.ReadByte();
			if (reader.ReadBoolean())
			{
				CreateIndex();
			}
		}

		public ColumnDefinition(string name, ColumnType type, bool createIndex)
		{
			_name = name;
			_type = type;
			if (createIndex)
			{
				CreateIndex();
			}
		}

		public string GetName()
		{
			return _name;
		}

		public bool IsIndexPresent()
		{
			return _indexPresent;
		}

		/// <summary>
		/// This only sets the flag, which is later written by Serialize; no index structure is
		/// built here.
		/// </summary>
		public void CreateIndex()
		{
			_indexPresent = true;
		}

		public void DropIndex()
		{
			_indexPresent = false;
		}

		internal void Serialize(BinaryWriter writer)
		{
			writer.Write(_name);
			writer.Write((byte) _type);
			writer.Write(_indexPresent);
		}

		internal ColumnBase CreateColumn(Table table, string rootDir)
		{
			return CreateColumnOfType(table, _type, rootDir);
		}

		/// <summary>
		/// Every column is given the table's current version, and any type not listed in the switch
		/// throws NotSupportedException.
		/// </summary>
		internal static ColumnBase CreateColumnOfType(Table table, ColumnType type, string rootDir)
		{
			switch (type)
			{
			case ColumnType.String:
				return new StringColumn(table, rootDir, table.GetVersion());
			case ColumnType.DateTime:
				return new DateTimeColumn(table, rootDir, table.GetVersion());
			case ColumnType.Integer:
				return new IntegerColumn(table, rootDir, table.GetVersion());
			case ColumnType.Double:
				return new DoubleColumn(table, rootDir, table.GetVersion());
			case ColumnType.BLOB:
				return new BlobColumn(table, rootDir, table.GetVersion());
			default:
				throw new NotSupportedException("'" + type.ToString() + "' column type does not supported");
			}
		}
	}
}
