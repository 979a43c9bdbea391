/*
 * Holds resource IDs and loads each resource from the store only when it is read or enumerated.
 * Each sort stores a new PropertyComparer that reorders the IDs and then guides where Add inserts
 * later ones, so the list stays in sort order as it grows. Add and Remove raise ResourceAdded and
 * ResourceDeleting with the index, and ResourceChanged attaches a store handler only while it has
 * subscribers. Intersect and Union build new non-live lists.
 */
using System.Collections;
using System.Collections.Generic;
using Contracts;
using Hooks;

namespace CameraEffects {
    // A list of resources kept as their IDs, in the order of its last sort; subclasses keep a live list up to date.
    internal class ResourceListBase: IResourceSet {
        /// <summary>
        /// Protected internal so that PropertyComparer can sort it in place; the order of this list
        /// is the order readers see.
        /// </summary>
        protected internal List<int>    _ids = new List<int>();
        /// <summary>
        /// Null until the first sort; while set, it decides where Add inserts new IDs.
        /// </summary>
        protected PropertyComparer      _lastComparer;
        private bool                    _live;
        /// <summary>
        /// Stops Add and Remove only; Sort and Refresh still reorder the IDs.
        /// </summary>
        private bool                    _immutable;
        /// <summary>
        /// Backing delegate of ResourceChanged; while it is non-null, the store handler is
        /// attached.
        /// </summary>
        private ChangeHandlerTwo        _resourceChanged;

        internal ResourceListBase( bool live ) {
            _live = live;
        }

        public event ListChangedHandler ResourceAdded;

        public event ListChangedHandler ResourceDeleting;

        // Raised when a property of a listed resource changes: the list listens to the store while it has listeners.
        public event ChangeHandlerTwo ResourceChanged {
            add {
                // Only the first subscriber attaches to the store, so the store holds one handler
                // however many subscribers there are.
                if ( _resourceChanged == null ) { ResourceStore.Instance.ResourceChanged += _storeResourceChanged; }
                _resourceChanged += value;
            }
            remove {
                _resourceChanged -= value;
                // Detaches once the last subscriber is gone.
                if ( _resourceChanged == null ) { ResourceStore.Instance.ResourceChanged -= _storeResourceChanged; }
            }
        }

        private void _storeResourceChanged( object _sender, PropertyEventArgs _e ) {
            // A linear search on every store change; changes to resources not in this list are
            // ignored.
            int index = _ids.IndexOf( _e.Resource.Id );
            if ( index >= 0 ) { _resourceChanged( this, new LinkIndexEventArgs( _e.Resource, index, _e.PropId ) ); }
        }

        internal bool IsLive() { return _live; }

        protected void AddRange( ICollection ids ) {
            foreach ( int i in ids ) { Add( i ); }
        }

        // Inserts at the place of the last sort (at the end when unsorted); an immutable list keeps its contents.
        protected void Add( int id ) {
            if ( _immutable ) { return; }
            int index = _ids.Count;
            if ( _lastComparer != null ) {
                // With the list sorted by ID as [3, 7, 9], adding 8 finds no match and returns ~2,
                // so 8 is inserted at index 2; a matching ID is inserted beside its equal, as Add
                // does not reject duplicates.
                index = _ids.BinarySearch( id, _lastComparer );
                if ( index < 0 ) { index = ~index; }
            }
            _ids.Insert( index, id );
            // Raised after insertion with the final index, loading the resource only when there
            // are listeners.
            if ( ResourceAdded != null ) { ResourceAdded( this, new ResourceIndexEventArgs( ResourceStore.Instance.LoadResource( id ), index ) ); }
        }

        protected void Add( IResourceRecord res ) { Add( res.Id ); }

        protected void Remove( IResourceRecord res ) {
            int index = _ids.IndexOf( res.Id );
            // A missing ID or an immutable list raises no event.
            if ( index < 0 || _immutable ) { return; }
            // Raised before removal so handlers still find the resource at that index.
            if ( ResourceDeleting != null ) { ResourceDeleting( this, new ResourceIndexEventArgs( res, index ) ); }
            _ids.RemoveAt( index );
        }

        protected bool Contains( IResourceRecord res ) { return _ids.Contains( res.Id ); }

        public void SetImmutable( bool value ) { _immutable = value; }

        public int Count { get { return _ids.Count; } }

        /// <summary>
        /// Each read calls LoadResource.
        /// </summary>
        public IResourceRecord this[ int index ] { get { return ResourceStore.Instance.LoadResource( _ids[ index ] ); } }

        public ICollection Keys { get { return ResourceIds; } }

        public int IndexOf( IResourceRecord res ) { return _ids.IndexOf( res.Id ); }

        public int IndexOf( int resId ) { return _ids.IndexOf( resId ); }

        /// <summary>
        /// Null until sorted; otherwise the key names joined by spaces.
        /// </summary>
        public string SortPropName { get { return _lastComparer == null ? null : _lastComparer.GetPropNames(); } }

        public int[] SortPropIds { get { return _lastComparer == null ? null : _lastComparer.GetPropIds(); } }

        /// <summary>
        /// A copy, so callers can hold it while the list changes.
        /// </summary>
        public int[] ResourceIds { get { return _ids.ToArray(); } }

        public bool IsEmpty { get { return _ids.Count == 0; } }

        public IResourceSet Intersect( IResourceSet other ) {
            // The result has no comparer, so it keeps this list's order.
            ResourceListBase result = new ResourceListBase( false );
            foreach ( int i in _ids ) {
                if ( other.ContainsId( i ) ) { result.Add( i ); }
            }
            return result;
        }

        public IResourceSet Union( IResourceSet other ) {
            ResourceListBase result = new ResourceListBase( false );
            // This list's IDs come first in their order, then the other set's missing IDs in its
            // order; each ContainsId is a linear search.
            result.AddRange( _ids );
            foreach ( int i in other.ResourceIds ) {
                if ( !result.ContainsId( i ) ) { result.Add( i ); }
            }
            return result;
        }

        public IResourceSet Minus( IResourceSet other ) { return new MinusResourceList2( this, (ResourceListBase) other ); }

        public bool HasType( string type ) {
            foreach ( IResourceRecord res in this ) {
                if ( res.TypeName == type ) { return true; }
            }
            return false;
        }

        public bool AllOfType( string type ) {
            // An empty list gives true here and false from HasType.
            foreach ( IResourceRecord res in this ) {
                if ( res.TypeName != type ) { return false; }
            }
            return true;
        }

        public bool ContainsId( int resId ) { return _ids.Contains( resId ); }

        public bool HasProp( string propName ) { return HasProp( ResourceStore.Instance.GetPropId( propName ) ); }

        public bool HasProp( int propId ) {
            foreach ( IResourceRecord res in this ) {
                if ( res.HasValueById( propId ) ) { return true; }
            }
            return false;
        }

        public string GetPropText( int index, string propName ) { return this[ index ].GetTextByName( propName ); }

        public string GetPropText( int index, int propId ) { return this[ index ].GetTextById( propId ); }

        public bool HasPropValue( int index, string propName ) { return this[ index ].HasValueByName( propName ); }

        public bool HasPropValue( int index, int propId ) { return this[ index ].HasValueById( propId ); }

        public void Sort( string propName ) { Sort( propName, false ); }

        /// <summary>
        /// Ascending is passed as !descending; PropertyComparer negates it back into its descending
        /// flag.
        /// </summary>
        public void Sort( string propName, bool descending ) { _lastComparer = new PropertyComparer( this, propName, !descending ); }

        public void Sort( int[] propIds, bool descending ) {
            bool[] directions = new bool[ propIds.Length ];
            // The one direction applies to every key.
            for ( int i = 0; i < directions.Length; i++ ) { directions[ i ] = descending; }
            Sort( propIds, directions );
        }

        public void Sort( int[] propIds, bool[] descending ) { _lastComparer = new PropertyComparer( this, propIds, descending ); }

        // Sorts again by the last sort, after the values it sorts by have changed.
        public void Refresh() {
            if ( _lastComparer != null ) { _ids.Sort( _lastComparer ); }
        }

        public IEnumerator GetEnumerator() {
            // Enumerates a copy of the IDs, so changes to the list during iteration do not break
            // the loop; each resource is loaded as it is reached.
            foreach ( int i in _ids.ToArray() ) { yield return ResourceStore.Instance.LoadResource( i ); }
        }

        public virtual void Dispose() { Dispose( true ); }

        public virtual void Dispose( bool _disposing ) {
            // Detaches the store handler and drops every subscriber; a later subscription attaches
            // again.
            if ( _resourceChanged != null ) {
                ResourceStore.Instance.ResourceChanged -= _storeResourceChanged;
                _resourceChanged = null;
            }
        }

        /// <summary>
        /// A list of three IDs gives "ResourceList(3)".
        /// </summary>
        protected internal virtual string Describe() { return "ResourceList(" + _ids.Count.ToString() + ")"; }
    }
}
