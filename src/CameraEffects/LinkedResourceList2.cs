/*
 * Two resource lists built on ResourceListBase. LinkedResourceList2 holds the resources linked
 * from one base resource by a link property, seeded from an ID collection. When built with
 * contents true, it follows the store's LinkAdded and LinkDeleted events to stay current.
 * MinusResourceList2 holds the items of one list that are absent from a second list. It fills
 * itself once at construction, then tracks add and deleting events from both operand lists.
 */
using System.Collections;
using Collections;
using Contracts;
using Hooks;

namespace CameraEffects {
    // Resource list of resources linked to from a base resource through an association property
    internal class LinkedResourceList2: ResourceListBase {
        private ResourceStore   _store;             // the data store
        private int             _baseResourceID;    // the ID of the base resource
        private int             _resTypeID;         // the resource type ID of resources in the list
        private int             _propType;          // the link property
        private int             _reversePropType;   // the reverse link property

        internal LinkedResourceList2( Resource baseRes, int resTypeID, int propType, bool contents, bool direct, IdCollection ids )
        : base( contents ) {
            _baseResourceID    = baseRes.Id;
            _store             = ResourceStore.Instance;

            if ( contents ) {
                _store.LinkAdded += new ResourceChangedHandler( _storeLinkAdded );
                _store.LinkDeleted += new ResourceChangedHandler( _storeLinkRemoved );
            }

            _propType = propType;
            _reversePropType = propType;
            // Without this step the reverse value equals propType, so matching tests the same
            // value twice; for a directed link that isn't direct, propType 5 also accepts -5.
            if ( !direct && _store.IsDirectedLink( _propType ) ) { _reversePropType = -propType; }

            _resTypeID       = resTypeID;

            if ( ids != null ) {
                // A type ID of -1 means any type, so the collection is added unfiltered.
                if ( _resTypeID == -1 ) {
                    AddRange( (ICollection) ids );
                } else {
                    // The collection is locked while it is enumerated, and each ID's type is
                    // looked up in the store.
                    lock( ids ) {
                        foreach ( int i in ids ) {
                            if ( _store.GetTypeIdOfResource( i ) == _resTypeID ) { Add( i ); }
                        }
                    }
                }
            }

            _lastComparer = new PropertyComparer( this, "ID", true );
        }

        public override void Dispose() {
            _store.LinkAdded -= new ResourceChangedHandler( _storeLinkAdded );
            _store.LinkDeleted -= new ResourceChangedHandler( _storeLinkRemoved );
        }

        private void _storeLinkAdded( object _sender, LinkEventArgs _e ) {
            if ( _isMatchingLink( _e ) ) {
                // The Contains check keeps an ID that was already seeded from being added a second
                // time.
                if ( !Contains( _e.Target ) ) { Add( _e.Target ); }
            }
        }

        private void _storeLinkRemoved( object _sender, LinkEventArgs _e ) {
            if ( _isMatchingLink( _e ) ) {
                if ( Contains( _e.Target ) ) { Remove( _e.Target ); }
            }
        }

        /// <summary>
        /// A link matches only if its source is the base resource, its property is the forward or
        /// reverse value, and its target type passes the filter.
        /// </summary>
        private bool _isMatchingLink( LinkEventArgs _e ) {
            if ( _e.Source.Id == _baseResourceID ) {
                if ( _e.PropType == _propType || _e.PropType == _reversePropType ) {
                    return _resTypeID == -1 || _resTypeID == _e.Target.TypeId;
                }
            }
            return false;
        }

        protected internal override string Describe() {
            return "LinkedResourceList(" + _baseResourceID.ToString() + "," + _store.GetPropName( _propType ) + "," + _resTypeID.ToString() + ")";
        }       
    }

    // A resource list holding the resources of one list that are not contained in another list.
    internal class MinusResourceList2: ResourceListBase {
        private ResourceListBase    _lhs;
        private ResourceListBase    _rhs;

        /// <summary>
        /// The difference is live if either operand is.
        /// </summary>
        internal MinusResourceList2( ResourceListBase lhs, ResourceListBase rhs ): base( lhs.IsLive() || rhs.IsLive() ) {
            _lhs = lhs;
            _rhs = rhs;
            _fillFromLhs();
            lhs.ResourceAdded += new ListChangedHandler( _lhsInserted );
            lhs.ResourceDeleting += new ListChangedHandler( _lhsRemoved );
            rhs.ResourceAdded += new ListChangedHandler( _rhsInserted );
            rhs.ResourceDeleting += new ListChangedHandler( _rhsRemoved );
        }

        public override void Dispose( bool _disposing ) {
            if ( _disposing ) {
                // Disposing the difference also disposes both operand lists.
                _lhs.Dispose();
                _rhs.Dispose();
            }
            base.Dispose( _disposing );
        }

        private void _fillFromLhs() {
            // The left list is locked while enumerated; IndexOf returning -1 means the right list
            // lacks the item.
            lock ( _lhs ) {
                foreach ( IResourceRecord i in _lhs ) {
                    if ( _rhs.IndexOf( i ) == -1 ) { Add( i ); }
                }
            }
        }

        private void _lhsInserted( object _sender, ResourceIndexEventArgs _e ) {
            if ( _rhs.IndexOf( _e.Resource ) == -1 ) { Add( _e.Resource ); }
        }

        private void _lhsRemoved( object _sender, ResourceIndexEventArgs _e ) {
            Remove( _e.Resource );
        }

        /// <summary>
        /// A resource entering the right list leaves the difference.
        /// </summary>
        private void _rhsInserted( object _sender, ResourceIndexEventArgs _e ) {
            Remove( _e.Resource );
        }

        private void _rhsRemoved( object _sender, ResourceIndexEventArgs _e ) {
            // A resource leaving the right list comes back only if the left still holds it. For
            // example, left {1,2} and right {2} give {1}; dropping 2 from the right yields {1,2}.
            if ( _lhs.IndexOf( _e.Resource ) >= 0 ) { Add( _e.Resource ); }
        }

        /// <summary>
        /// The description nests both operands' descriptions.
        /// </summary>
        protected internal override string Describe() { return "MinusResourceList( " + _lhs.Describe() + " " + _rhs.Describe() + " )"; }
    }
}
