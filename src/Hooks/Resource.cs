using System;
using System.Collections;
using System.Text;
using System.IO;

using Collections;
using CameraEffects;

using Contracts;
using Audio;
using ni.db.resources;

namespace Hooks
{
	/// <summary>
	/// Caches property values in _props keyed by property ID, loaded lazily per PropType and
	/// tracked by one bit each in _propLoadedMask. Link values are ID lists kept sorted ascending.
	/// A directed link is stored under +propID on the source and -propID on the target. _ID == -1
	/// marks a deleted resource.
	/// </summary>
	public class Resource : IResourceRecord {
		
		private int _ID;
		private short _typeID;
		private byte _propLoadedMask;
		
		// The property values of the resource. May not contain all values. The presence of a value can be checked by
		// checking the _propLoadedMask flags
		private KeyValueMap<int, object> _props;
		
		private string _displayName;
		
		private const int PROP_HASH_SIZE = 11;
		
		/// <summary>
		/// Constructor used when the ID of the resource type is known.
		/// </summary>
		/// <param name="resID">ID of resource</param>
		/// <param name="typeID">ID of resource type of resource</param>
		internal Resource(int resID, int typeID) {
			_ID = resID;
			// Type IDs are kept as short; values outside its range wrap.
			_typeID = (short) typeID;
			_props = new KeyValueMap<int, object>();
			// All type bits are set, so a resource built with this constructor never queries the
			// store for properties; it starts with an empty cache.
			_propLoadedMask = 0xFF;
		}
		
		/// <summary>
		/// Constructor for resources whose resource type ID is looked up from the store.
		/// </summary>
		/// <param name="resID">ID of resource</param>
		internal Resource(int resID) {
			_ID = resID;
			// Leaves _props null and the mask at 0. Every type loads on first access, and
			// EnsurePropTypeLoaded or LoadLinks creates _props.
			_typeID = (short) ResourceStore.Instance.GetTypeIdOfResource(_ID);
		}
		
		/// <summary>
		/// ID of the resource.
		/// </summary>
		public int Id {
			get { return _ID; }
		}
		
		/// <summary>
		/// Specifies the type of the resource.
		/// </summary>
		public string TypeName {
			get { return ResourceStore.Instance.GetResourceTypeName(_typeID); }
		}
		
		/// <summary>
		/// ID of the resource type of the resource.
		/// </summary>
		public int TypeId {
			get { return _typeID; }
		}
		
		public string DisplayName {
			get {
				// The name is cached until a property or link change resets it to null.
				if (_displayName == null)
					ComputeDisplayName();
				return _displayName;
			}
			set {
				SetPropertyByName("_DisplayName", value);
				// SetPropertyByName resets _displayName to null, so the cache is filled after that
				// call, not before.
				_displayName = value;
			}
		}
		
		internal bool IsPersistent {
			get { return ResourceStore.Instance.IsTransient(_ID); }
		}
		
		private void ComputeDisplayName() {
			// A stored _DisplayName property takes precedence over the type's template.
			string storedName = GetStringByName("_DisplayName");
			if (storedName != null) {
				_displayName = storedName;
				return;
			}
			string template = ResourceStore.Instance.GetResourceTypeDisplayName(_typeID);
			_displayName = string.Empty;
            if (!string.IsNullOrEmpty(template)) {
			    // Alternatives split by '|' are tried in order; the first in which some named
			    // property has a value wins. A failed alternative adds nothing, because text is
			    // appended only for present properties and punctuation only after some text.
			    if (template.IndexOf('|') >= 0) {
				    string[] parts = template.Split('|');
				    for (int index = 0; index < parts.Length; index++) {
					    if (ApplyDisplayNameTemplate(parts[index]))
						    break;
				    }
			    }
			    else {
				    ApplyDisplayNameTemplate(template);
			    }
            }
		}

        /// <summary>
        /// Runs of letters and digits are property names, replaced by the property's text. Spaces
        /// collapse into one space emitted only before the next appended text. Other characters are
        /// copied only once the name is non-empty, so leading punctuation is dropped. For example,
        /// "Name (Id)" with Name "Foo" and Id 7 gives "Foo (7)".
        /// </summary>
        private bool ApplyDisplayNameTemplate(string template) {
            int pos = 0;
            bool spacePending = false;
            bool found = false;
            while (pos < template.Length) {
                if (char.IsLetterOrDigit(template, pos)) {
                    int start = pos;
                    pos++;
                    while ((pos < template.Length) && char.IsLetterOrDigit(template, pos))
                        pos++;
                    string propName = template.Substring(start, pos - start);
                    int propID = ResourceStore.Instance.GetPropId(propName);
                    // directOnly: a directed link counts only through its own list, not the
                    // reverse one.
                    if (HasPropValue(propID, true)) {
                        found = true;
                        
                        string text = GetTextById(propID);
                        // A present but empty value still counts as found, yet adds nothing.
                        if (text.Length > 0) {
                            if (_displayName != string.Empty && spacePending)
                                _displayName += " ";
                            _displayName += text;
                        }
                    }
                    // A pending space is dropped after every name, even one that produced no text.
                    spacePending = false;
				}
				else if (template[pos] == ' ') {
					spacePending = true;
					pos++;
				}
				else {
                    if (_displayName != string.Empty) {
                        if (spacePending)
                            _displayName += " ";
                        _displayName += template[pos];
                    }
                    pos++;
					spacePending = false;
				}
			}
			return found;
		}
		
		/// <summary>
		/// Returns the string representation of the resource (the DisplayName property of the resource).
		/// </summary>
		/// <returns>string representation of the resource</returns>
		public override string ToString() {
			return DisplayName;
		}
		
		/// <summary>
		/// Returns a collection of all properties of the resource.
		/// </summary>
		public IRecordList Properties {
			get {
	            // Loads every non-link type first. Link entries appear only if links were loaded
	            // earlier, and the collection skips negative (reverse) IDs.
	            LoadAllProperties();
				return new PropertyCollection(this);
			}
		}

		internal bool IsPropTypeLoaded(PropType propType) {
			// The bit index is the PropType value. LoadLinks sets the value 8 directly, which
			// agrees with this test only while PropType.Link is 3.
			return (_propLoadedMask & (1 << (int) propType)) != 0;
		}
		
		/// <summary>
		/// Sets the value of one of the properties of the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
		/// <param name="value">New property value</param>
		public void SetPropertyByName(string propName, object value) {
			int propID = ResourceStore.Instance.GetPropId(propName);
			SetPropertyById(propID, value);
		}
		
		/// <summary>
		/// Sets the value of one of the properties of the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
		/// <param name="value">New property value</param>
		public void SetPropertyById(int propID, object value) {
            // A null value skips validation; it means removal, or clearing all links for a link
            // property.
            if (value != null)
                ValidatePropertyValue(propID, value);

			PropType propType = ResourceStore.Instance.GetPropType(propID);
			// Link properties replace all existing links under this ID with the single target, or
			// remove them all when the value is null.
			if (propType == PropType.Link) {
				SetLinkValue(propID, (IResourceRecord) value);
				return;
			}
			
			// Removal fires the change event and resets the name here; RemovePropertyById does
			// neither itself.
			if (value == null) {
				RemovePropertyById(propID);
				ResourceStore.Instance.OnPropertyChanged((IResourceRecord) this, propID);
				_displayName = null;
				return;
			}
			
			lock(this) {
				if (_ID == -1) {
					throw new ResourceDeletedException();
				}
				
				EnsurePropTypeLoaded(propType);
				
				bool isNew = false;
				// An equal value returns early: no store write, no event, and the display name is
				// kept.
				object oldValue = _props.get(propID);
				if (oldValue == null)
					isNew = true;
				else if (oldValue.Equals(value)) {
					return;
				}

				// Store in the cache on the property *before* updating the database. This ensures that if there is a request for the
				// old value from the code triggering the update, the new value will be returned.
				_props.set(propID, value);
				
				// The store is written only when IsPersistent is false; otherwise only the cached
				// value changes.
				if (!IsPersistent) {
					if (isNew) {
						ResourceStore.Instance.CreateProperty(this, propID, value);
					}
					else {
						// The replaced stream is closed after the new one is cached.
						if (propType == PropType.Blob) {
							Stream oldStream = (Stream) oldValue;
							if (!IsStreamClosed(oldStream)) {
								oldStream.Close();
							}
						}
						ResourceStore.Instance.UpdateProperty(this, propID, value);
					}
				}
			}
			
			// The event and name reset run outside the lock.
			ResourceStore.Instance.OnPropertyChanged((IResourceRecord) this, propID);
			_displayName = null;
		}
		
		/// <summary>
		/// Verify that the value object type matches the type of the property
		/// </summary>
		/// <param name="propID">Property ID</param>
		/// <param name="value">Property value</param>
		/// <exception cref="ResourceException">If the property value does not match the property type</exception>
		private void ValidatePropertyValue(int propID, object value) {
			PropType propType = ResourceStore.Instance.GetPropType(propID);
			// Values must be the exact boxed type; a boxed long for Int or a float for Double is
			// rejected. LongString takes strings as well, and any other type throws.
			switch(propType) {
				case PropType.Int:
					if (!(value is int))
						throw new ResourceException("Integer properties must have Int32 values");
					break;
				case PropType.String:
				case PropType.LongString:
					if (!(value is string))
						throw new ResourceException("String properties must have string values");
					break;
				case PropType.Date:
					if (!(value is DateTime))
						throw new ResourceException("Date properties must have DateTime values");
					break;
				case PropType.Double:
					if (!(value is double))
						throw new ResourceException("Double properties must have Double values");
					break;
				case PropType.Blob:
					if (!(value is Stream))
						throw new ResourceException("Blob properties must have Stream values");
					break;
				case PropType.Link:
					if (!(value is IResourceRecord))
						throw new ResourceException("Link properties must have IResource values");
					break;
                default:
            	    throw new ResourceException("Invalid property type " + propType);
			}
		}
		
		/// <summary>
		/// Makes the target the only link under propID.
		/// </summary>
		private void SetLinkValue(int propID, IResourceRecord target) {
            bool found = false;
			lock(this) {
				if (_ID == -1) {
					throw new ResourceDeletedException();
				}	
				if (!IsPropTypeLoaded(PropType.Link)) {
					LoadLinks();
				}
				
				// If the target already links to this resource through the same directed property,
				// that reverse link is removed first.
				if (ResourceStore.Instance.IsDirectedLink(propID)) {
					int reversePropID = -propID;
					IdCollection reverseLinks = GetLinkList(reversePropID);
					if (reverseLinks != null && target != null) {
                        foreach (int linkID in reverseLinks) {
							if (linkID == target.Id) {
								RemoveLinkById(reversePropID, ResourceStore.Instance.LoadResource(linkID));
								break;
							}
						}
					}
				}
				
				IdCollection links = GetLinkList(propID);
				if (links != null) {
					// Runs backwards because RemoveLinkById shrinks this same list. An existing
					// link to the target is kept rather than removed and re-added.
					for (int index = links.Count - 1; index >= 0; index--) {
						if ((target != null) && (links[index] == target.Id)) {
							found = true;
						}
						else {
							RemoveLinkById(propID, ResourceStore.Instance.LoadResource(links[index]));
						}
					}
				}
			
				if (!found && (target != null))
					AddLinkById(propID, target);
            }
            _displayName = null;
		}
		
		/// <summary>
		/// Removes the value of one of the properties of the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
		public void RemovePropertyByName(string propName) {
			RemovePropertyById(ResourceStore.Instance.GetPropId(propName));
		}
		
		/// <summary>
		/// Removes the value of one of the properties of the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
		public void RemovePropertyById(int propID) {
			// This raises no change event and keeps the display name. The store row is deleted
			// only when IsPersistent is false.
			lock(this) {	
				if (_ID == -1) {
					throw new ResourceDeletedException();
				}	
				PropType propType = ResourceStore.Instance.GetPropType(propID);
				EnsurePropTypeLoaded(propType);
				_props.remove(propID);
			
				if (!IsPersistent) {
					ResourceStore.Instance.DeleteProperty(this, propID);
				}
			}
		}
		
		/// <summary>
		/// Returns the value of one of the properties of the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
		/// <returns>Property value</returns>
		public object GetValueByName(string propName) {
			return GetValueById(ResourceStore.Instance.GetPropId(propName));
		}
		
		/// <summary>
		/// Returns the value of one of the properties of the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
		/// <returns>Property value</returns>
		public object GetValueById(int propID) {
			// Link properties return the first target only.
			if (ResourceStore.Instance.GetPropType(propID) == PropType.Link) {
				return GetLinkById(propID);
			}

			lock(this) {
				EnsurePropTypeLoaded(ResourceStore.Instance.GetPropType(propID));
				return _props.get(propID);
			}
		}
		
		/// <summary>
		/// Returns the string value of one of the properties of the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.String"/>
        /// or <see cref="PropType.LongString"/></exception>
		public string GetStringByName(string propName) {
			return GetStringById(ResourceStore.Instance.GetPropId(propName));
		}
		
		/// <summary>
		/// Returns the string value of one of the properties of the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.String"/>
        /// or <see cref="PropType.LongString"/></exception>
		/// <returns>Property value</returns>
		public string GetStringById(int propID) {
			return (string) GetTypedValue(propID, PropType.String);
		}
		
		/// <summary>
		/// Returns the integer value of one of the properties of the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Int"/></exception>
		/// <returns>Property value</returns>
		public int GetIntByName(string propName) {
			return GetIntById(ResourceStore.Instance.GetPropId(propName));
		}
		
		/// <summary>
		/// Returns the integer value of one of the properties of the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Int"/></exception>
		/// <returns>Property value</returns>
		public int GetIntById(int propID) {
			// An absent Int reads as 0, a Date as MinValue and a Double as 0. Use HasValueById to
			// tell absent from zero.
			object value = GetTypedValue(propID, PropType.Int);
			if (value == null) {
				return 0;
			}
			return (int) value;
		}
		
		/// <summary>
		/// Returns the date/time value of one of the properties of the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Date"/></exception>
		/// <returns>Property value</returns>
		public DateTime GetDateByName(string propName) {
			return GetDateById(ResourceStore.Instance.GetPropId(propName));
		}
		
		/// <summary>
		/// Returns the date/time value of one of the properties of the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Date"/></exception>
		/// <returns>Property value</returns>
		public DateTime GetDateById(int propID) {
			object value = GetTypedValue(propID, PropType.Date);
			if (value == null) {
				return DateTime.MinValue;
			}
			return (DateTime) value;
		}
		
		/// <summary>
		/// Returns the floating point value of one of the properties of the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Double"/></exception>
		/// <returns>Property value</returns>
		public double GetDoubleByName(string propName) {
			return GetDoubleById(ResourceStore.Instance.GetPropId(propName));
		}
		
		/// <summary>
		/// Returns the floating point value of one of the properties of the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Double"/></exception>
		/// <returns>Property value</returns>
		public double GetDoubleById(int propID) {
			object value = GetTypedValue(propID, PropType.Double);
			if (value == null) {
				return 0;
			}
			return (double) value;
		}
		
		/// <summary>
		/// Returns the stream value of one of the properties of the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Blob"/></exception>
		/// <returns>Property value</returns>
		public Stream GetBlobByName(string propName) {
			return GetBlobById(ResourceStore.Instance.GetPropId(propName));
		}
		
		/// <summary>
		/// Returns the stream value of one of the properties of the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Blob"/></exception>
		/// <returns>Property value</returns>
		public Stream GetBlobById(int propID) {
			Stream stream = (Stream) GetTypedValue(propID, PropType.Blob);
			if ((stream != null) && IsStreamClosed(stream)) {
				
				// Create a new Stream for this resource so that multiple threads can access the stream at the same time without interferring with
				// each others. Store the stream in the property cache, since it's only an expense to create a new one and this way the stream is
				// reused each time the resource is requested.
				stream = ResourceStore.Instance.OpenBlobStream(_ID, propID);
				_props.set(propID, stream);
			}
			// An open cached stream is returned as is and shared by every caller.
			return stream;
		}

        /// <summary>
        /// A disposed stream, or one that cannot read, counts as closed.
        /// </summary>
        private static bool IsStreamClosed(Stream stream) {
            bool canRead;
            try
            {
                canRead = stream.CanRead;
            }
            catch (ObjectDisposedException)
            {
                canRead = false;
            }
			return !canRead;
		}
		
		/// <summary>
		/// Returns the resource which is the target of a (non-cascading) link property of the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Link"/></exception>
		/// <returns>Target resource</returns>
		public IResourceRecord GetLinkByName(string propName) {
			return GetLinkById(ResourceStore.Instance.GetPropId(propName));
		}
		
		/// <summary>
		/// Returns the resource which is the target of a (non-cascading) link property of the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
        /// <exception cref="ResourceException">The property type is not <see cref="PropType.Link"/></exception>
		/// <returns>Target resource</returns>
		public IResourceRecord GetLinkById(int propID) {
			if (ResourceStore.Instance.GetPropType(propID) != PropType.Link) {
                throw new ResourceException(propID + " is not a link property");
			}

			lock(this) {
				if (!IsPropTypeLoaded(PropType.Link)) {
					LoadLinks();
				}
				
				IdCollection links = GetLinkList(propID);
				if ((links != null) && (links.Count > 0)) {
					// The list is sorted, so the first target is the one with the lowest ID, not
					// the first added.
					return ResourceStore.Instance.LoadResource(links[0]);
				}
				return null;
			}
		}
		
		private IdCollection GetLinkList(int propID) {
			return (IdCollection) _props.get(propID);
		}
		
		private object GetTypedValue(int propID, PropType expectedType) {
			PropType propType = ResourceStore.Instance.GetPropType(propID);
			// A LongString property may be read where a String is expected; every other mismatch
			// throws.
			if ((propType != expectedType) && ((propType != PropType.LongString) || (expectedType != PropType.String))) {
				throw new ResourceException(ResourceStore.Instance.GetPropName(propID) + " is not a " + expectedType + " property");
			}
			
			lock (this) {
				EnsurePropTypeLoaded(propType);
				return _props.get(propID);
			}
		}
		
		/// <summary>
		/// Returns the string representation of one of the properties of the resource. May return an empty string if the property does not exist.
		/// </summary>
		/// <param name="propName">Property name</param>
		/// <returns>String representing the property value</returns>
		public string GetTextByName(string propName) {
			return GetTextById(ResourceStore.Instance.GetPropId(propName));
		}
		
		/// <summary>
		/// Returns the string representation of one of the properties of the resource. May return an empty string if the property does not exist.
		/// </summary>
		/// <param name="propID">Property ID</param>
		/// <returns>String representing the property value</returns>
		public string GetTextById(int propID) {
			PropType propType = ResourceStore.Instance.GetPropType(propID);
			if (propType == PropType.Link) {
				return GetLinkText(propID);
			}
			
			object value;
			lock(this) {
				EnsurePropTypeLoaded(propType);
				value = _props.get(propID);
			}
			if (value == null) {
				return string.Empty;
			}
			return value.ToString();
		}
		
		private string GetLinkText(int propID) {
			lock(this) {
				if (!IsPropTypeLoaded(PropType.Link)) {
					LoadLinks();
				}
				IdCollection links = GetLinkList(propID);
				if (links == null) {
					return string.Empty;
				}
				// A stored link list is never empty: lists are created holding an ID and removed
				// when emptied, so links[0] exists.
				string first = ResourceStore.Instance.LoadResource(links[0]).DisplayName;
				if (links.Count == 1) {
					return first;
				}
				
				// Multiple targets are joined in ID order, e.g. names "A" and "B" give "A, B".
				StringBuilder builder = new StringBuilder(first);
				for (int index = 1; index < links.Count; index++) {
					builder.Append(", ");
					builder.Append(ResourceStore.Instance.LoadResource(links[index]).DisplayName);
				}
				return builder.ToString();
			}
		}
		
		/// <summary>
		/// Returns true if the property is initialized for the resource.
		/// </summary>
		/// <param name="propName">Property name</param>
		/// <returns>True if the resource has a value for the specified property</returns>
		public bool HasValueByName(string propName) {
			return HasPropValue(ResourceStore.Instance.GetPropId(propName), false);
		}
		
		/// <summary>
		/// Returns true if the property is initialized for the resource.
		/// </summary>
		/// <param name="propID">Property ID</param>
		/// <returns>True if the resource has a value for the specified property</returns>
		public bool HasValueById(int propID) {
			return HasPropValue(propID, false);
		}
		
		private bool HasPropValue(int propID, bool directOnly) {
			PropType propType = ResourceStore.Instance.GetPropType(propID);
			if (propType == PropType.Link) {
				return HasLinkValue(propID, directOnly);
			}
			
			lock(this) {
				EnsurePropTypeLoaded(propType);
				return _props.containsKey(propID);
			}
		}
		
		private bool HasLinkValue(int propID, bool directOnly) {
			lock(this) {
				if (!IsPropTypeLoaded(PropType.Link)) {
					LoadLinks();
				}
				
				if (GetLinkList(propID) != null) {
					return true;
				}
				else if (!directOnly && ResourceStore.Instance.IsDirectedLink(propID) && (GetLinkList(-propID) != null)) {
					return true;
				}
				return false;
			}
		}
		
		private void EnsurePropTypeLoaded(PropType propType) {
			if (!IsPropTypeLoaded(propType)) {
				if (_props == null) {
					_props = new KeyValueMap<int, object>();
				}
				
				LoadProperties(propType);
				// The bit is set only after loading succeeds, so a failed load is retried on next
				// access.
				_propLoadedMask |= (byte) (1 << ((int) propType));
			}
		}

        private void LoadAllProperties() {
            // Walks PropType values 0 to 6. Links are skipped; they load only through LoadLinks.
            for (PropType propType = PropType.Int; (int) propType < 7; propType++) {
                if (propType != PropType.Link) {
			        EnsurePropTypeLoaded(propType);
                }
			}
        }

        /// <summary>
        /// Creates a link from the resource to the target resource by setting the specified link property to point
        /// to the target resource. The specified property must be a link property.
        /// </summary>
        /// <param name="linkPropName">The name of the link property.</param>
        /// <param name="target">The target resource of the link.</param>
		public void AddLinkByName(string linkPropName, IResourceRecord target) {
			AddLinkById(ResourceStore.Instance.GetPropId(linkPropName), target);
		}

        /// <summary>
        /// Creates a link from the resource to the target resource by setting the specified link property to point
        /// to the target resource. The specified property must be a link property.
        /// </summary>
        /// <param name="linkPropID">The ID of the link property.</param>
        /// <param name="target">The target resource of the link.</param>
        public void AddLinkById(int linkPropID, IResourceRecord target) {
			// The target must be a Resource; any other IResourceRecord fails this cast.
			Resource targetResource = (Resource) target;
			if (_ID == -1) {
				throw new ResourceDeletedException("The link source resource has been deleted");
			}
			if (targetResource.Id == -1) {
				throw new ResourceDeletedException("The link target resource has been deleted");
			}
			
			// In this case the link is built from the target's side, with the property negated for
			// directed links.
			if (!IsPersistent && ResourceStore.Instance.IsTransient(target.Id)) {
				target.AddLinkById(ResourceStore.Instance.IsDirectedLink(linkPropID) ? -linkPropID : linkPropID, this);
				return;
			}
			
			if (!IsPropTypeLoaded(PropType.Link)) {
				LoadLinks();
			}
			if (!targetResource.IsPropTypeLoaded(PropType.Link)) {
				targetResource.LoadLinks();
			}
			// An existing link returns early: no store write, no mirror entry, no name reset.
			if (!AddLinkEntry(this, linkPropID, targetResource)) {
				return;
			}
			
			// The mirror entry on the target (negated ID for directed links) and the store row are
			// written only when IsPersistent is false.
			if (!IsPersistent) {
				if (ResourceStore.Instance.IsDirectedLink(linkPropID)) {
					AddLinkEntry(targetResource, -linkPropID, this);
				}
				else {
					AddLinkEntry(targetResource, linkPropID, this);
				}
				ResourceStore.Instance.CreateLink(Id, target.Id, linkPropID);
			}
			
			_displayName = null;
			targetResource._displayName = null;
		}
		
        /// <summary>
        /// Creates a link on the source resource pointing to the target resource using the specified link property ID.
        /// This method works for both direct and reverse links. Returns false if the link already exists.
        /// </summary>
        /// <param name="source">Source of the link (where the actual link is maintained).</param>
        /// <param name="propID">ID of the link property.</param>
        /// <param name="target">The target of the link.</param>
		private static bool AddLinkEntry(Resource source, int propID, Resource target) {
            // Locks the source, then its list. BinarySearch keeps the list sorted and free of
            // duplicates, and ~index is the insertion point. For example, adding 5 to [3,8]
            // returns ~1, so the list becomes [3,5,8].
            lock (source) {
                if (!source.IsPropTypeLoaded(PropType.Link)) {
                    source.LoadLinks();
                }
                IdCollection links = source.GetLinkList(propID);
                if (links == null) {
                    links = new IdCollection();
                    source._props.set(propID, links);
                }
                lock (links) {
                    int index = links.BinarySearch(target.Id);
                    if (index >= 0) {
                        return false;
                    }
                    links.Insert(~index, target.Id);
                }
            }
            // The event fires only for a new entry and only after the locks are released.
            ResourceStore.Instance.OnLinkAdded((IResourceRecord) source, (IResourceRecord) target, propID);
			return true;
		}
		
		/// <summary>
		/// Checks if the specified resource is linked to this resource through the
		/// specified link property. May be used on both forward and reverse links.
		/// </summary>
		/// <param name="linkPropName">Name of the property to check</param>
		/// <param name="target">Target resource of the link</param>
		public bool ContainsLinkByName(string linkPropName, IResourceRecord target) {
			return ContainsLinkById(ResourceStore.Instance.GetPropId(linkPropName), target);
		}
		
		/// <summary>
		/// Checks if the specified resource is linked to this resource through the
		/// specified link property. May be used on both forward and reverse links.
		/// </summary>
		/// <param name="linkPropID">ID of the property to check</param>
		/// <param name="target">Target resource of the link</param>
		public bool ContainsLinkById(int linkPropID, IResourceRecord target) {
			lock(this) {
				if (!IsPropTypeLoaded(PropType.Link)) {
					LoadLinks();
				}
				
				IdCollection links = GetLinkList(linkPropID);
				if (links == null) {
					return false;
				}
				// Binary search relies on the ascending order kept by AddLinkEntry and checked in
				// AddLoadedLink.
				return links.BinarySearch(target.Id) >= 0;
			}
		}
		
        /// <summary>
        /// Removes the link from the resource to the target resource using the specified link property.
        /// </summary>
        /// <param name="linkPropName">Name of directed link property</param>
        /// <param name="target">Target of the removed link</param>
        public void RemoveLinkByName(string linkPropName, IResourceRecord target) {
            RemoveLinkById(ResourceStore.Instance.GetPropId(linkPropName), target);
        }

        /// <summary>
        /// Removes the link from the resource to the target resource using the specified link property.
        /// </summary>
        /// <param name="linkPropID">ID of the link property. May be a reverse property.</param>
        /// <param name="target">Target of the removed link</param>
        public void RemoveLinkById(int linkPropID, IResourceRecord target) {
			if (target == null) {
				throw new ArgumentNullException("target");
			}
			
			Resource targetResource = (Resource) target;
			if (_ID == -1) {
				throw new ResourceDeletedException();
			}
			
			// This side's entry is always removed; the mirror on the target only when IsPersistent
			// is false.
			if (ResourceStore.Instance.IsDirectedLink(linkPropID)) {
                RemoveLinkEntry(this, linkPropID, targetResource);
				if (!IsPersistent)
                    RemoveLinkEntry(targetResource, -linkPropID, this);
			}
			else {
				RemoveLinkEntry(this, linkPropID, targetResource);
				if (!IsPersistent) {
					RemoveLinkEntry(targetResource, linkPropID, this);
				}
			}
			
			_displayName = null;
            targetResource._displayName= null;
        }
		
		/// <summary>
		/// Removes the link from one resource to another using the specified link property. Can be used for both direct and reverse links.
		/// </summary>
		/// <param name="source">Source resource of the link being removed</param>
		/// <param name="propID">Link property</param>
		/// <param name="target">Target of the link</param>
		private static void RemoveLinkEntry(Resource source, int propID, Resource target) {
			lock(source) {

				if (!source.IsPropTypeLoaded(PropType.Link)) {
					source.LoadLinks();
				}
				
				IdCollection links = source.GetLinkList(propID);
				if (links != null) {
					bool removed = false;
					bool emptied = false;
					lock(links) {		
						int index = links.BinarySearch(target.Id);
						if (index >= 0) {
							links.RemoveAt(index);
							removed = true;
							if (links.Count == 0) {
								emptied = true;
							}
						}
					}
					
					// An emptied list is dropped, so a missing key means no links; HasLinkValue
					// and GetLinkText rely on this.
					if (emptied) {
						source._props.remove(propID);
					}
					
					if (removed) {
						// DeleteLink receives the property ID as given, which may be negative.
						ResourceStore.Instance.DeleteLink((IResourceRecord) source, (IResourceRecord) target, propID);
					}
				}
			}
		}
		
		/// <summary>
		/// Returns a list of resources to which this resource is linked via the specified link property. May be used for both direct and reverse links.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
		/// <param name="linkPropName">Name of the link property</param>
		/// <returns>List of linked resources, possibly empty if there are no link resources. Never null.</returns>
		public IResourceSet QueryLinksByName(string resType, string linkPropName) {
			return CreateLinkList(resType, ResourceStore.Instance.GetPropId(linkPropName), false, false);
		}
		
		/// <summary>
		/// Returns a list of resources to which this resource is linked via the specified link property.
		/// May be used for both direct and reverse links.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
		/// <param name="linkPropID">ID of the link property</param>
		/// <returns>List of linked resources, possibly empty if there are no link resources. Never null.</returns>
		public IResourceSet QueryLinksById(string resType, int linkPropID) {
			return CreateLinkList(resType, linkPropID, false, false);
		}
		
		/// <summary>
		/// Returns the resources to which the resource is linked 
		/// via the specified link property, in order of incrementing ID.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
		/// <param name="linkPropName">Name of the link property</param>
		public IResourceSet QueryLinksOrderedByName(string resType, string linkPropName) {
			return CreateLinkList(resType, ResourceStore.Instance.GetPropId(linkPropName), true, false);
		}
		
		/// <summary>
		/// Returns the resources to which the resource is linked 
		/// via the specified link property, in order of incrementing ID.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
		/// <param name="linkPropID">ID of the link property</param>
		public IResourceSet QueryLinksOrderedById(string resType, int linkPropID) {
			return CreateLinkList(resType, linkPropID, true, false);
		}
		
		/// <summary>
		/// Returns a list of resources to which this resource is linked in the outgoing direction
		/// of the specified directed link property.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
        /// <param name="linkPropName">Name of the link property</param>
		/// <returns>List of linked resources, possibly empty if there are no link resources. Never null.</returns>
		public IResourceSet QueryDirectedLinksByName(string resType, string linkPropName) {
			int linkPropID = ResourceStore.Instance.GetPropId(linkPropName);
			CheckDirectedLinkProperty(linkPropID);
			return CreateLinkList(resType, linkPropID, false, true);
		}
		
		/// <summary>
		/// Returns a list of resources to which this resource is linked in the outgoing direction
		/// of the specified directed link property.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
		/// <param name="linkPropID">ID of the link property</param>
		/// <returns>List of linked resources, possibly empty if there are no link resources. Never null.</returns>
		public IResourceSet QueryDirectedLinksById(string resType, int linkPropID) {
			CheckDirectedLinkProperty(linkPropID);
			return CreateLinkList(resType, linkPropID, false, true);
		}
		
		/// <summary>
		/// Returns the resources to which the resource is linked in the outgoing direction
		/// of the specified directed link property, in order of incrementing ID.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
        /// <param name="linkPropName">Name of the link property</param>
		public IResourceSet QueryDirectedLinksOrderedByName(string resType, string linkPropName) {
			int linkPropID = ResourceStore.Instance.GetPropId(linkPropName);
			CheckDirectedLinkProperty(linkPropID);
			return CreateLinkList(resType, linkPropID, true, true);
		}
		
		/// <summary>
		/// Returns the resources to which the resource is linked in the outgoing direction
		/// of the specified directed link property, in order of incrementing ID.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
        /// <param name="linkPropID">ID of the link property</param>
		public IResourceSet QueryDirectedLinksOrderedById(string resType, int linkPropID) {
			CheckDirectedLinkProperty(linkPropID);
			return CreateLinkList(resType, linkPropID, true, true);
		}

		/// <summary>
        /// Returns the resources linked to this resource in the reverse direction of the specified directed link property.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
		/// <param name="linkPropName">Name of the link property</param>
		public IResourceSet QueryReverseLinksByName(string resType, string linkPropName) {
			int linkPropID = ResourceStore.Instance.GetPropId(linkPropName);
			CheckDirectedLinkProperty(linkPropID);
			return CreateLinkList(resType, -linkPropID, false, true);
		}
		
		/// <summary>
		/// Returns the resources linked to this resource in the reverse direction of the specified directed link property.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
		/// <param name="linkPropID">ID of the link property</param>
		public IResourceSet QueryReverseLinksById(string resType, int linkPropID) {
			CheckDirectedLinkProperty(linkPropID);
			return CreateLinkList(resType, -linkPropID, false, true);
		}
		
	    /// <summary>
		/// Returns the resources linked to this resource in the reverse direction of the specified directed link property,
		/// in order of incrementing ID.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
		/// <param name="linkPropName">Name of the link property</param>
		public IResourceSet QueryReverseLinksOrderedByName(string resType, string linkPropName) {
			int linkPropID = ResourceStore.Instance.GetPropId(linkPropName);
			CheckDirectedLinkProperty(linkPropID);
			return CreateLinkList(resType, -linkPropID, true, true);
		}
		
		/// <summary>
		/// Returns the resources linked to this resource in the reverse direction of the specified directed link property,
		/// in order of incrementing ID.
		/// </summary>
		/// <param name="resType">Resource type of the linked resources, or null for any type</param>
		/// <param name="linkPropID">ID of the link property</param>
		public IResourceSet QueryReverseLinksOrderedById(string resType, int linkPropID) {
			CheckDirectedLinkProperty(linkPropID);
			return CreateLinkList(resType, -linkPropID, true, true);
		}
		
		private void CheckDirectedLinkProperty(int propID) {
			if (ResourceStore.Instance.GetPropType(propID) != PropType.Link) {
                throw new ResourceException(propID + " is not a link property");
			}
			if (!ResourceStore.Instance.IsDirectedLink(propID)) {
                throw new ResourceException(propID + " is not a directed link property");
			}
		}
		
		private IResourceSet CreateLinkList(string resType, int propID, bool ordered, bool directed) {
			if (!directed && ResourceStore.Instance.GetPropType(propID) != PropType.Link) {
				throw new ResourceException(propID + " is not a link property");
			}
			// A null resType becomes -1, meaning any type.
			int typeID = (resType == null) ? -1 : ResourceStore.Instance.GetResourceTypeId(resType);
			
			IdCollection links;
			lock (this) {
				if (!IsPropTypeLoaded(PropType.Link)) {
					LoadLinks();
				}
				
				links = GetLinkList(propID);
				// An undirected query on a directed property merges outgoing and incoming lists
				// into one sorted list. links stays null when neither exists.
				if (!directed && ResourceStore.Instance.IsDirectedLink(propID)) {
					IdCollection reverseLinks = GetLinkList(-propID);
					if (links == null) {
						links = reverseLinks;
					}
					else if (reverseLinks != null) {
						links = IdCollection.MergeSorted(links, reverseLinks);
					}
				}
			}
			
			return new LinkedResourceList2(this, typeID, propID, ordered, directed, links);
		}
		
		/// <summary>
		/// Returns a collection containing the IDs of all link properties with non-null values defined
		/// for this resource. Link properties include direct and reverse links.
		/// </summary>
		public ArrayList GetLinkPropertyIds() {
			return CollectLinkPropIds(true);
		}
		
		private ArrayList CollectLinkPropIds(bool mergeReverse) {
			lock (this) {
				if (!IsPropTypeLoaded(PropType.Link)) {
					LoadLinks();
				}
				ArrayList result = new ArrayList();
				
				foreach (KeyValueMap<int, object>.MapEntry entry in _props) {
					int propID = entry.Key;
					if (ResourceStore.Instance.GetPropType(propID) == PropType.Link) {
						// mergeReverse folds reverse IDs into the positive one and drops
						// duplicates. UnlinkAll passes false to keep both directions.
						if (mergeReverse && (propID < 0)) {
							propID = -propID;
						}
						if (result.IndexOf(propID) < 0) {
							result.Add(propID);
						}
					}
				}
				return result;
			}
		}

        /// <summary>
        /// Marks the resource as deleted. Propagates the deletion to all resources which are the target of
        /// links with the PropTypeFlags.CascadeDelete flag set at this resource.
        /// </summary>
		public void Delete() {
            // Deleting twice is a no-op.
            if (_ID == -1) {
                return;
            }

            ResourceStore.Instance.OnResourceDeleting((IResourceRecord) this);

            // DeleteInternal runs even if DeleteProperties throws; the exception then propagates.
            try {
			    ResourceStore.Instance.DeleteProperties((IResourceRecord) this);
            }
            finally {
                DeleteInternal();
            }
		}
		
		private void DeleteInternal() {
			ArrayList cascadeTargets = new ArrayList();
			
			// Cascade targets are deleted only after _ID is -1, so a cascade leading back here
			// stops at the -1 check.
			lock(this) {
				if (_ID == -1) {
					return;
				}

                if (!IsPersistent) {
				    UnlinkAll(cascadeTargets);
                }
				
				ResourceStore.Instance.DeleteResourceRecord((IResourceRecord) this);
				
				_ID = -1;
			
				foreach (IResourceRecord target in cascadeTargets) {
					if (target.Id != -1) {
						target.Delete();
					}
				}
			}
		}
		
		private void UnlinkAll(ArrayList cascadeTargets) {
			ArrayList linkPropIDs = CollectLinkPropIds(false);
			for (int index = 0; index < linkPropIDs.Count; index++) {
				int propID = (int) linkPropIDs[index];
                bool cascade = (ResourceStore.Instance.GetPropTypeFlags(propID) & PropTypeFlags.CascadeDelete) != 0;
				
				// Iterates a clone because RemoveLinkEntry removes from the list being walked.
				// Each link is removed from both ends.
				foreach (int linkID in (IdCollection) GetLinkList(propID).Clone()) {
					Resource target = (Resource) ResourceStore.Instance.LoadResource(linkID);
					RemoveLinkEntry(this, propID, target);
					if (ResourceStore.Instance.IsDirectedLink(propID)) {
						RemoveLinkEntry(target, -propID, this);
					}
					else {
						RemoveLinkEntry(target, propID, this);
					}
					if (cascade) {
						cascadeTargets.Add(target);
					}
				}
			}
		}
		
		/// <summary>
		/// Sends a notification about all changes happened inside the resource module.
		/// </summary>
		public void Save() {
			ResourceStore.Instance.OnResourceSaved((IResourceRecord) this);
		}
		
		/// <summary>
		/// Decreases the reference count for the resource, must be called when the
		/// resource is no longer being accessed.
		/// </summary>
		public void Release() {
			// On the last release, a resource with IsPersistent true writes everything out before
			// it is untracked.
			if (ResourceStore.Instance.ReleaseResource((IResourceRecord) this) == 0) {
				if (IsPersistent) {
					SaveAll();
				}
				ResourceTracker.Untrack((IResourceRecord) this);
			}
		}
		
        /// <summary>
        /// Gets the resources linked to this resource through any link property,
        /// including both direct and reverse links.
        /// </summary>
		public IResourceSet AllLinks() {
			return new LinkSet(this, false);
		}
		
        /// <summary>
        /// Gets the resources linked to this resource through direct links only.
        /// </summary>
		public IResourceSet DirectedLinks() {
			return new LinkSet(this, true);
		}
		
		private void LoadProperties(PropType propType) {
			if (_ID == -1) {
				throw new ResourceDeletedException();
			}
			
			IResultSet resultSet = ResourceStore.Instance.SelectProperties(_ID, propType);
			try {
				// The result set is disposed even when loading throws.
				LoadPropertiesFrom(resultSet);
			}
			finally {
				((System.IDisposable) resultSet).Dispose();
			}
		}

        /// <summary>
        /// Populate the props with property values (without links).
        /// </summary>
        /// <param name="resultSet">Result set containing fields PropType and PropValue. All other fields are ignored.</param>
		private void LoadPropertiesFrom(IResultSet resultSet) {
			for (int index = 0; index < ((System.Collections.ICollection)resultSet).Count; index++) {
				IRecord record = resultSet[index];
				int propID = record.GetInt("PropType");
				object value = record.Get("PropValue");
				// Stored values are validated too; a mismatched type aborts the load with
				// ResourceException.
				ValidatePropertyValue(propID, value);
				_props.set(propID, value);
			}
		}

		private void LoadLinks() {
			if (_props == null) {
				_props = new KeyValueMap<int, object>();
			}
		
			IResultSet outgoing = ResourceStore.Instance.SelectLinksFrom(_ID); // Outgoing links
			IResultSet incoming = ResourceStore.Instance.SelectLinksTo(_ID); // Incoming links
			// Each result set is sorted by the other resource's ID. Merging them appends IDs to
			// every list in ascending order, and ties go to the incoming side. For example,
			// outgoing [2,9] and incoming [5] load as 2, 5, 9.
			int lastID = -1;
			
			try {
				// These lists are sorted, so that we can do a merge operation from them and pick the next link from the totally sorted
				// list of links.
				
				int outIndex = 0;
				int inIndex = 0;
                // When either set is empty the merge is skipped and the tail loops copy the rest.
                if (((System.Collections.ICollection)outgoing).Count > 0 && ((System.Collections.ICollection)incoming).Count > 0)
                {
                    IRecord outRecord = outgoing[outIndex];
                    IRecord inRecord = incoming[inIndex];
                    while ((outIndex < ((System.Collections.ICollection)outgoing).Count) && (inIndex < ((System.Collections.ICollection)incoming).Count))
                    {
                        int targetID = outRecord.GetInt("Id2");
                        int sourceID = inRecord.GetInt("Id");
                        if (targetID < sourceID)
                        {
                            lastID = AddLoadedLink(outRecord, "Id2", 1, lastID);
                            outIndex++;
                            if (outIndex < ((System.Collections.ICollection)outgoing).Count)
                            {
                                outRecord = outgoing[outIndex];
                            }
                        }
                        else
                        {
                            lastID = AddLoadedLink(inRecord, "Id", -1, lastID);
                            inIndex++;
                            if (inIndex < ((System.Collections.ICollection)incoming).Count)
                            {
                                inRecord = incoming[inIndex];
                            }
                        }
                    }
                }
				
				for (int index = outIndex; index < ((System.Collections.ICollection)outgoing).Count; index++) {
					lastID = AddLoadedLink(outgoing[index], "Id2", 1, lastID);
				}
				
				for (int index = inIndex; index < ((System.Collections.ICollection)incoming).Count; index++) {
					lastID = AddLoadedLink(incoming[index], "Id", -1, lastID);
				}
				
			}
			finally {
				((System.IDisposable) outgoing).Dispose();
				((System.IDisposable) incoming).Dispose();
			}
			
			// This is the Link bit, set only after both result sets are disposed without error.
			_propLoadedMask |= 8;
		}
		
		private int AddLoadedLink(IRecord record, string idField, int direction, int lastID) {
			int linkedID = record.GetInt(idField);
			// Equal IDs pass, since one resource may be linked under several properties or both
			// directions.
			if (linkedID < lastID) {
				throw new ResourceException("Link sorting order violation for resource " + _ID);
			}
			
			int propID = record.GetInt("PropType");
			// Incoming directed links are stored under the negated ID; undirected links keep the
			// positive ID on both sides.
			if (ResourceStore.Instance.IsDirectedLink(propID)) {
				propID *= direction;
			}
			
			IdCollection links = GetLinkList(propID);
			if (links == null) {
				links = new IdCollection();
				_props.set(propID, links);
			}
			links.Add(linkedID);
			return linkedID;
		}
		
		/// <summary>
		/// Marks the resource persistent, then writes every cached value to the store.
		/// </summary>
		private void SaveAll() {
			ResourceStore.Instance.MakePersistent(_ID);
			
			lock(this) {
				foreach (KeyValueMap<int, object>.MapEntry entry in _props) {
					IdCollection links = entry.Value as IdCollection;
					if (links != null) {
						for (int index = 0; index < links.Count; index++) {
                            int propID = entry.Key;
							if (ResourceStore.Instance.IsDirectedLink(propID)) {
                                // The mirror entry on the linked resource uses the negated ID for
                                // directed links.
                                propID = -propID;
							}
                            AddLinkEntry((Resource)ResourceStore.Instance.LoadResource(links[index]), propID, this);
							// A negative key holds incoming links, so the store row runs from the
							// linked resource to this one under the positive ID.
							if (entry.Key < 0) {
                                ResourceStore.Instance.CreateLink(links[index], _ID, -entry.Key);
							}
							else {
                                ResourceStore.Instance.CreateLink(_ID, links[index], entry.Key);
							}
						}
					}
					else {
						ResourceStore.Instance.CreateProperty(this, entry.Key, entry.Value);
					}
				}
			}
		}

        /// <summary>
        /// Collection of properties of the resource.
        /// </summary>
        public class PropertyCollection : IRecordList {
			private Resource _owner;
			
			internal PropertyCollection(Resource owner) {
				_owner = owner;
			}
			
			/// <summary>
			/// Returns the number of current properties of the resource.
			/// </summary>
			public int Count {
				get {
					int count = 0;
					foreach (KeyValueMap<int, object>.MapEntry entry in _owner._props) {
						// Only positive keys count, so reverse link lists are excluded, matching
						// MoveNext.
						if (entry.Key > 0) {
							count++;
						}
					}
					return count;
				}
			}
			
			/// <summary>
			/// Returns an enumerator which allows to iterate over all properties of the resource.
			/// </summary>
			public IEnumerator GetEnumerator() {
				return new PropertyEnumerator(_owner);
			}
		}

        /// <summary>
        /// Enumerator for iterating over all properties of the resource.
        /// </summary>
        public class PropertyEnumerator : IEnumerator {
			private Resource _owner;
			private IEnumerator _entryEnumerator;
			
			internal PropertyEnumerator(Resource owner) {
				_owner = owner;
				// Enumerates the live cache, not a snapshot.
				_entryEnumerator = owner._props.GetEnumerator();
			}

            /// <summary>
			/// Resets the enumerator to its state when the constructor was used.
			/// </summary>
			public void Reset() {
				_entryEnumerator.Reset();
			}
            /// <summary>
			/// Gets the current property. Must be called after an initial call to <see cref="MoveNext"/>.
		    /// </summary>
			public object Current {
			    get {
					int propID = ((KeyValueMap<int, object>.MapEntry) _entryEnumerator.Current).Key;
					// Each read of Current builds a new ResourceProperty.
					return new ResourceProperty(_owner, propID);
				}
			}
			
			/// <summary>
		    /// Moves the enumerator to the next property.
		    /// </summary>
		    /// <returns>True if there are more properties in the resource which can be enumerated, false otherwise.</returns>
			public bool MoveNext() {
				while (_entryEnumerator.MoveNext()) {
					if (((KeyValueMap<int, object>.MapEntry) _entryEnumerator.Current).Key > 0) {
						return true;
					}
				}
				return false;
			}
		}

        /// <summary>
        /// A single property of the resource. Can be enumerated by <see cref="PropertyEnumerator"/>.
        /// </summary>
        public class ResourceProperty : IFieldInfo {
			private Resource _owner;
			private int _propID;
			
			internal ResourceProperty(Resource owner, int propID) {
				_owner = owner;
				_propID = propID;
			}
			
			/// <summary>
			/// The name of the property.
			/// </summary>
			public string Name {
				get { return ResourceStore.Instance.GetPropName(_propID); }
			}
			
			/// <summary>
			/// The ID of the property.
			/// </summary>
			public int Id {
				get { return _propID; }
			}
			
			/// <summary>
			/// The PropType of the property.
			/// </summary>
			public PropType Type {
				get { return ResourceStore.Instance.GetPropType(_propID); }
			}
			
			/// <summary>
			/// The value of the property. For link properties, returns an IResource.
			/// </summary>
			public object Value {
				get {
					if (ResourceStore.Instance.GetPropType(_propID) == PropType.Link) {
						return _owner.GetLinkById(_propID);
					}
					// Non-link values are read straight from the cache, without loading their
					// type.
					return _owner._props.get(_propID);
				}
			}
		}
	}
}
