using System;
using System.Collections.Generic;
using System.IO;
using Contracts;
using ni.db;
using ni.db.resources;

namespace Hooks
{
	/// <summary>
	/// The resource database: resources of registered types, with typed properties and links, kept in the
	/// tables of one folder. Resources reach the open store through <see cref="Instance"/>.
	/// </summary>
	public class ResourceStore {
		// The table of each PropType's values, and the column type they are kept in (links are kept in "Links").
		private static readonly string[] PROP_TABLES = { "IntProps", "StringProps", "DateProps", null, "BlobProps", "DoubleProps", "LongStringProps" };
		private static readonly ColumnType[] PROP_COLUMNS = { ColumnType.Integer, ColumnType.String, ColumnType.DateTime, ColumnType.Integer, ColumnType.BLOB, ColumnType.Double, ColumnType.String };

		private static ResourceStore _instance;

		private string _dir;
		private List<Table> _tables = new List<Table>();
		private Table _resourceTypes;
		private Table _propTypes;
		private Table _resources;
		private Table _links;
		private Table[] _props = new Table[PROP_TABLES.Length];
		private int _nextID = 1;
		private HashSet<int> _transient = new HashSet<int>();
		private Dictionary<int, int> _refCounts = new Dictionary<int, int>();

		/// <summary>
		/// Raised when a property of a resource is set, and with PropertyEventArgs.PROP_BATCH when a resource is saved.
		/// </summary>
		public event ChangeHandler ResourceChanged;

		public event ItemEventHandler ResourceDeleting;

		public event ResourceChangedHandler LinkAdded;

		public event ResourceChangedHandler LinkDeleted;

		/// <summary>
		/// The open store, or null.
		/// </summary>
		public static ResourceStore Instance {
			get { return _instance; }
		}

		/// <summary>
		/// Opens the store kept in the folder (a new store when the folder holds none) as the open store.
		/// </summary>
		public static ResourceStore Open(string dir) {
			if (_instance != null) {
				_instance.Close();
			}
			_instance = new ResourceStore(dir);
			return _instance;
		}

		private ResourceStore(string dir) {
			_dir = dir;
			Directory.CreateDirectory(dir);
			_resourceTypes = OpenTable("ResourceTypes", "Id", ColumnType.Integer, "Name", ColumnType.String, "DisplayName", ColumnType.String);
			_propTypes = OpenTable("PropTypes", "Id", ColumnType.Integer, "Name", ColumnType.String, "DataType", ColumnType.Integer, "Flags", ColumnType.Integer);
			_resources = OpenTable("Resources", "Id", ColumnType.Integer, "Type", ColumnType.Integer);
			_links = OpenTable("Links", "Id", ColumnType.Integer, "Id2", ColumnType.Integer, "PropType", ColumnType.Integer);
			for (int index = 0; index < PROP_TABLES.Length; index++) {
				if (PROP_TABLES[index] != null) {
					_props[index] = OpenTable(PROP_TABLES[index], "Id", ColumnType.Integer, "PropType", ColumnType.Integer, "PropValue", PROP_COLUMNS[index]);
				}
			}
			foreach (IRecord record in _resources.SelectAll()) {
				_nextID = Math.Max(_nextID, record.GetInt("Id") + 1);
			}
			RegisterPropType("_DisplayName", PropType.String, PropTypeFlags.Internal);
		}

		// The columns come as pairs of a name and a ColumnType.
		private Table OpenTable(string name, params object[] columns) {
			ColumnDefinition[] definitions = new ColumnDefinition[columns.Length / 2];
			for (int index = 0; index < definitions.Length; index++) {
				definitions[index] = new ColumnDefinition((string) columns[2 * index], (ColumnType) columns[2 * index + 1], false);
			}
			Table table = new Table(_dir, name, new TableStructure(definitions));
			_tables.Add(table);
			return table;
		}

		/// <summary>
		/// Closes the tables; the resources are read again from the files when the store is reopened.
		/// </summary>
		public void Close() {
			foreach (Table table in _tables) {
				table.Close();
			}
			ResourceTracker.Clear();
			if (_instance == this) {
				_instance = null;
			}
		}

		/// <summary>
		/// Registers a resource type, or changes the display name of a registered one. The display name is a template:
		/// property names, with alternatives separated by '|' (see <see cref="Resource.DisplayName"/>).
		/// </summary>
		public int RegisterResourceType(string name, string displayName) {
			IRecord record = _resourceTypes.FindFirst("Name", name);
			if (record == null) {
				record = _resourceTypes.NewRecord();
				record.Set("Id", _resourceTypes.SelectAll().Count + 1);
				record.Set("Name", name);
			}
			record.Set("DisplayName", displayName);
			record.Save();
			return record.GetInt("Id");
		}

		/// <summary>
		/// Registers a property type, or changes the flags of a registered one of the same data type.
		/// </summary>
		public int RegisterPropType(string name, PropType type, PropTypeFlags flags) {
			IRecord record = _propTypes.FindFirst("Name", name);
			if (record == null) {
				record = _propTypes.NewRecord();
				record.Set("Id", _propTypes.SelectAll().Count + 1);
				record.Set("Name", name);
				record.Set("DataType", (int) type);
			}
			else if (record.GetInt("DataType") != (int) type) {
				throw new ResourceException("Property " + name + " is registered as " + (PropType) record.GetInt("DataType"));
			}
			record.Set("Flags", (int) flags);
			record.Save();
			return record.GetInt("Id");
		}

		public int GetPropId(string name) {
			IRecord record = _propTypes.FindFirst("Name", name);
			if (record == null) {
				throw new ResourceException("Invalid property name " + name);
			}
			return record.GetInt("Id");
		}

		// A reverse link property (negative ID) is the property itself.
		private IRecord GetPropRecord(int propID) {
			IRecord record = _propTypes.FindFirst("Id", Math.Abs(propID));
			if (record == null) {
				throw new ResourceException("Invalid property ID " + propID);
			}
			return record;
		}

		public string GetPropName(int propID) {
			return GetPropRecord(propID).GetString("Name");
		}

		public PropType GetPropType(int propID) {
			return (PropType) GetPropRecord(propID).GetInt("DataType");
		}

		public PropTypeFlags GetPropTypeFlags(int propID) {
			return (PropTypeFlags) GetPropRecord(propID).GetInt("Flags");
		}

		internal bool IsDirectedLink(int propID) {
			return (GetPropTypeFlags(propID) & PropTypeFlags.DirectedLink) != 0;
		}

		private IRecord GetResourceTypeRecord(string column, object value) {
			IRecord record = _resourceTypes.FindFirst(column, value);
			if (record == null) {
				throw new ResourceException("Invalid resource type " + value);
			}
			return record;
		}

		public int GetResourceTypeId(string name) {
			return GetResourceTypeRecord("Name", name).GetInt("Id");
		}

		internal string GetResourceTypeName(int typeID) {
			return GetResourceTypeRecord("Id", typeID).GetString("Name");
		}

		internal string GetResourceTypeDisplayName(int typeID) {
			return GetResourceTypeRecord("Id", typeID).GetString("DisplayName");
		}

		public IResourceRecord NewResource(string type) {
			Resource res = CreateResource(type);
			InsertResourceRecord(res.Id, res.TypeId);
			return res;
		}

		/// <summary>
		/// A resource kept in memory only, until it is released (see <see cref="Resource.Release"/>).
		/// </summary>
		public IResourceRecord NewResourceTransient(string type) {
			Resource res = CreateResource(type);
			_transient.Add(res.Id);
			return res;
		}

		private Resource CreateResource(string type) {
			Resource res = new Resource(_nextID++, GetResourceTypeId(type));
			ResourceTracker.Track(res);
			_refCounts[res.Id] = 1;
			return res;
		}

		private void InsertResourceRecord(int resID, int typeID) {
			IRecord record = _resources.NewRecord();
			record.Set("Id", resID);
			record.Set("Type", typeID);
			record.Save();
		}

		/// <summary>
		/// The resource with the ID; each call holds it once more, until <see cref="IResourceRecord.Release"/>.
		/// </summary>
		public IResourceRecord LoadResource(int resID) {
			Resource res = ResourceTracker.Find(resID);
			if (res == null) {
				res = new Resource(resID);
				ResourceTracker.Track(res);
			}
			int count;
			_refCounts.TryGetValue(resID, out count);
			_refCounts[resID] = count + 1;
			return res;
		}

		/// <summary>
		/// Lets go of one hold on the resource; returns how many are left.
		/// </summary>
		internal int ReleaseResource(IResourceRecord res) {
			int count;
			if (!_refCounts.TryGetValue(res.Id, out count)) {
				return 0;
			}
			if (--count == 0) {
				_refCounts.Remove(res.Id);
			}
			else {
				_refCounts[res.Id] = count;
			}
			return count;
		}

		internal int GetTypeIdOfResource(int resID) {
			Resource res = ResourceTracker.Find(resID);
			if (res != null) {
				return res.TypeId;
			}
			IRecord record = _resources.FindFirst("Id", resID);
			if (record == null) {
				throw new InvalidResourceIdException(resID);
			}
			return record.GetInt("Type");
		}

		internal bool IsTransient(int resID) {
			return _transient.Contains(resID);
		}

		internal void MakePersistent(int resID) {
			_transient.Remove(resID);
			InsertResourceRecord(resID, GetTypeIdOfResource(resID));
		}

		internal void DeleteResourceRecord(IResourceRecord res) {
			IRecord record = _resources.FindFirst("Id", res.Id);
			if (record != null) {
				record.Delete();
			}
			_transient.Remove(res.Id);
			_refCounts.Remove(res.Id);
			ResourceTracker.Untrack(res);
		}

		private IRecord FindProperty(int resID, int propID) {
			ResultSet result = _props[(int) GetPropType(propID)].SelectWhere("Id", resID, "PropType", propID);
			return result.Count > 0 ? result[0] : null;
		}

		internal IResultSet SelectProperties(int resID, PropType propType) {
			return _props[(int) propType].SelectWhere("Id", resID, null, null);
		}

		internal void CreateProperty(Resource res, int propID, object value) {
			IRecord record = _props[(int) GetPropType(propID)].NewRecord();
			record.Set("Id", res.Id);
			record.Set("PropType", propID);
			record.Set("PropValue", value);
			record.Save();
		}

		internal void UpdateProperty(Resource res, int propID, object value) {
			IRecord record = FindProperty(res.Id, propID);
			record.Set("PropValue", value);
			record.Save();
		}

		internal void DeleteProperty(Resource res, int propID) {
			IRecord record = FindProperty(res.Id, propID);
			if (record != null) {
				record.Delete();
			}
		}

		internal void DeleteProperties(IResourceRecord res) {
			foreach (Table table in _props) {
				if (table != null) {
					foreach (IRecord record in table.SelectWhere("Id", res.Id, null, null)) {
						record.Delete();
					}
				}
			}
		}

		internal Stream OpenBlobStream(int resID, int propID) {
			return FindProperty(resID, propID).GetBlob("PropValue");
		}

		/// <summary>
		/// Keeps a link; a reverse link property (negative ID) is kept as the link from the target.
		/// </summary>
		internal void CreateLink(int fromID, int toID, int propID) {
			if (propID < 0) {
				CreateLink(toID, fromID, -propID);
				return;
			}
			IRecord record = _links.NewRecord();
			record.Set("Id", fromID);
			record.Set("Id2", toID);
			record.Set("PropType", propID);
			record.Save();
		}

		/// <summary>
		/// Removes the kept link between the resources (either way round for an undirected one) and tells the listeners.
		/// </summary>
		internal void DeleteLink(IResourceRecord source, IResourceRecord target, int propID) {
			int fromID = propID < 0 ? target.Id : source.Id;
			int toID = propID < 0 ? source.Id : target.Id;
			DeleteLinkRecords(fromID, toID, Math.Abs(propID));
			if (!IsDirectedLink(propID)) {
				DeleteLinkRecords(toID, fromID, Math.Abs(propID));
			}
			if (LinkDeleted != null) {
				LinkDeleted(this, new LinkEventArgs(source, target, propID));
			}
		}

		private void DeleteLinkRecords(int fromID, int toID, int propID) {
			foreach (IRecord record in _links.SelectWhere("Id", fromID, "Id2", toID)) {
				if (record.GetInt("PropType") == propID) {
					record.Delete();
				}
			}
		}

		internal IResultSet SelectLinksFrom(int resID) {
			return SelectLinks("Id", resID, "Id2");
		}

		internal IResultSet SelectLinksTo(int resID) {
			return SelectLinks("Id2", resID, "Id");
		}

		private IResultSet SelectLinks(string column, int resID, string orderColumn) {
			ResultSet result = _links.SelectWhere(column, resID, null, null);
			result.Sort((first, second) => first.GetInt(orderColumn).CompareTo(second.GetInt(orderColumn)));
			return result;
		}

		internal void OnLinkAdded(IResourceRecord source, IResourceRecord target, int propID) {
			if (LinkAdded != null) {
				LinkAdded(this, new LinkEventArgs(source, target, propID));
			}
		}

		internal void OnPropertyChanged(IResourceRecord res, int propID) {
			if (ResourceChanged != null) {
				ResourceChanged(this, new PropertyEventArgs(res, propID));
			}
		}

		internal void OnResourceSaved(IResourceRecord res) {
			OnPropertyChanged(res, PropertyEventArgs.PROP_BATCH);
		}

		internal void OnResourceDeleting(IResourceRecord res) {
			if (ResourceDeleting != null) {
				ResourceDeleting(this, new ResourceEventArgs(res));
			}
		}
	}
}
