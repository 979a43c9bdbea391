/*
 * Abstract base for a typed table column that holds one current value. Subclasses supply the
 * codec, the key object, binary reading and writing, and the column type, while the name and an
 * optional index reference are kept here.
 */
using Collections;
using Hooks;
using ni.db;
using System.IO;

namespace Contracts
{
	internal abstract class ColumnBase
	{
		protected string _name;

		private IDatabaseCommands _index;

		protected int _version;

		public abstract ColumnCodec CreateCodec();

		public abstract IResourceProvider CreateDataValue();

		public abstract object GetValue();

		public abstract void SetValue(object value);

		/// <summary>
		/// Subclasses write their current value to the writer and also return that value.
		/// </summary>
		public abstract object WriteValue(BinaryWriter writer);

		public abstract void ReadValue(BinaryReader reader);

		public abstract ColumnType GetColumnType();

		internal ColumnBase(Table table, string name, int version)
		{
			_name = name;
			_version = version;
		}

		public string GetName()
		{
			return _name;
		}

		/// <summary>
		/// Copies the current value into the map under the column's name.
		/// </summary>
		public void AddToDictionary(KeyValueMap<string, object> valueMap)
		{
			valueMap.set(_name, GetValue());
		}

		public IDatabaseCommands GetIndex()
		{
			return _index;
		}

		public void SetIndex(IDatabaseCommands newIndex)
		{
			_index = newIndex;
		}
	}
}
