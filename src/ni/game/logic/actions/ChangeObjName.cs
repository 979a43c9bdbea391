/*
 * Renames an entity when its conditions pass. The static changeObjName writes the new name to the
 * NameComponent and asks the descriptor manager to rebind the entity. It then fires an
 * EntityBindActionEvent followed by a ChangeObjNameEvent that carries the same name, so listeners
 * are notified in that order.
 */
using App;
using Audio;
using Editor;
using EditorEvents;
using Tweening;
using ni.events;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
    public class ChangeObjName : ActionBase
    {
	    public override ActionBase createInstance()
	    {
		    return new ChangeObjName();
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

            // With no object name loaded the rename is skipped, but the action still completes.
            if( myObjName != null )
            {
                if( checkAllConditions( entity ) )
                {
                    changeObjName( entity, myObjName );
                }
            }
	        
	        complete();
        }

        /// <summary>
        /// Being static, this can rename an entity without an action instance; the entity must have
        /// a NameComponent, since the result of GetComponent is used directly.
        /// </summary>
        public static void changeObjName( ForwardingEntity entity, Str name )
        {
	        entity.GetComponent<NameComponent>( NameComponent.index ).SetNameComponentData( name );
		    GameContext.gameObjectDescriptorManager.bindEntity( entity, null, true );
            GameContext.eventRouter.fireEvent( new EntityBindActionEvent( entity, true, Str.Empty ) );
            GameContext.eventRouter.fireEvent( new ChangeObjNameEvent( entity, name ) );
        }
    }

    public class ChangeObjNameEvent : AbstractEvent
    {
        public readonly Entity myEntity;
        public readonly Str myObjName;

        public ChangeObjNameEvent( Entity entity, Str objName )
        {
            myEntity = entity;
            myObjName = objName;
        }
    }
}
