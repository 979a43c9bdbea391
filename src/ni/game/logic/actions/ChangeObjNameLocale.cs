/*
 * Sets an entity's localized name from the action's object name, but only while the NameComponent
 * has no locale name yet. The first value written therefore stays, and later runs leave it alone;
 * the callback fires once on every path.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.events;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
    public class ChangeObjNameLocale : ActionBase
    {
	    public override ActionBase createInstance()
	    {
		    return new ChangeObjNameLocale();
	    }

	    public override void loadFromJson( JsonSerializer json )
        {
            base.loadFromJson( json );
        }

        public override void process( features.FeatureBase feature, ForwardingEntity entity, ActionCallback complete )
        {
            base.process( feature, entity, complete );
            if( !EntityUtils.isEntityValid( entity ) )
            {
                complete();
                return;
            }
			if( myObjName != null )
            {
	            if( checkAllConditions( entity ) )
	            {
					NameComponent objNameComponent = entity.GetComponent<NameComponent>( NameComponent.index );
					// Both null and empty count as unset here.
					if( Str.isNullOrEmpty( objNameComponent.NameLocale() ) )
					{
						objNameComponent.NameLocale( myObjName );
					}
	            }
            }

	        complete();
        }
    }
}
