/*
 * Compares resource IDs key by key: the ID key compares the integers directly, while every other
 * key loads both resources from the store and compares their values.
 */
using System.Collections;
using System.Collections.Generic;
using Contracts;
using Hooks;
using ni.db.resources;

namespace CameraEffects {
    // Orders resource IDs by property values of their resources ("ID" is the resource's own ID); made by a
    // list's sort, it sorts that list and is kept as its order.
    internal class PropertyComparer: IComparer<int> {
        private int[]   _propIds;
        private bool[]  _descending;

        internal PropertyComparer( ResourceListBase owner, string propName, bool ascending )
        : this( owner, new int[] { propName == "ID" ? (int) ResourceProps.PROP_ID : ResourceStore.Instance.GetPropId( propName ) }, new bool[] { !ascending } ) {
        }

        /// <summary>
        /// Building it sorts the owner's IDs at once with List.Sort, which is not stable, so IDs
        /// equal on every key may change places.
        /// </summary>
        internal PropertyComparer( ResourceListBase owner, int[] propIds, bool[] descending ) {
            _propIds = propIds;
            _descending = descending;
            owner._ids.Sort( this );
        }

        public int Compare( int x, int y ) {
            for ( int i = 0; i < _propIds.Length; i++ ) {
                // The first key that differs decides; with keys [p, ID] and descending [true,
                // false], IDs whose p values tie fall back to ascending ID order.
                int result = _propIds[ i ] == (int) ResourceProps.PROP_ID ? x.CompareTo( y )
                    : Comparer.Default.Compare( _getValue( x, _propIds[ i ] ), _getValue( y, _propIds[ i ] ) );
                if ( result != 0 ) { return _descending[ i ] ? -result : result; }
            }
            return 0;
        }

        private static object _getValue( int resId, int propId ) {
            // Loads the resource on every comparison, so sorting n IDs reads the store roughly n
            // log n times.
            return ResourceStore.Instance.LoadResource( resId ).GetValueById( propId );
        }

        internal int[] GetPropIds() { return _propIds; }

        internal string GetPropNames() {
            string[] names = new string[ _propIds.Length ];
            for ( int i = 0; i < names.Length; i++ ) {
                names[ i ] = _propIds[ i ] == (int) ResourceProps.PROP_ID ? "ID" : ResourceStore.Instance.GetPropName( _propIds[ i ] );
            }
            return string.Join( " ", names );
        }
    }
}
