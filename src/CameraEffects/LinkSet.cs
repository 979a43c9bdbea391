using Contracts;
using Hooks;

namespace CameraEffects {
    // The resources linked to a resource through any of its link properties, in ID order; directed, it leaves out
    // the resources that link to it through directed links.
    internal class LinkSet: ResourceListBase {
        internal LinkSet( Resource res, bool directed ): base( false ) {
            // The comparer is set before anything is added, so each Add inserts in ID order.
            _lastComparer = new PropertyComparer( this, "ID", true );
            foreach ( int propId in res.GetLinkPropertyIds() ) {
                IResourceSet links = directed && ResourceStore.Instance.IsDirectedLink( propId )
                    ? res.QueryDirectedLinksById( null, propId ) : res.QueryLinksById( null, propId );
                foreach ( int i in links.ResourceIds ) {
                    // A resource linked through several properties is listed once.
                    if ( !ContainsId( i ) ) { Add( i ); }
                }
            }
        }
    }
}
