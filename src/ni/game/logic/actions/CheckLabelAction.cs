/*
 * Runs nested actions only when a target entity is alive and carries the configured label. The
 * target is the acting entity, or with "byVar" the entity stored under var in its blackboard. The
 * nested actions take the target as their entity and receive the callback; otherwise complete is
 * called directly.
 */
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
	public class CheckLabelAction : ActionBase
	{
		private ActionList<ActionBase> myActions = new ActionList<ActionBase>( 8 );

		private Str myVar;
		private Str myActionTarget;
		private Str myLabel;
		


		public override ActionBase createInstance()
		{
			return new CheckLabelAction();
		}

		public override void loadFromJson( JsonSerializer actionJson )
		{
			base.loadFromJson( actionJson );

			this.myVar = actionJson.getStr( "var" );
			this.myActionTarget = actionJson.getStr( "actionTarget" );
			this.myLabel = actionJson.getStr( "label" );
			
			JsonSerializer.Array actions = actionJson.getArray( "actions" );
			if( actions != null )
			{
				for( int i = 0; i < actions.size(); i++ )
				{
					JsonSerializer json = actions.getItem( i );
					myActions.add( ActionFabric.loadFromJson( json ) );
				}
			}
		}

		public override void process( features.FeatureBase feature, ForwardingEntity entity, ActionCallback complete )
		{
			base.process( feature, entity, complete );
			
			if( !EntityUtils.isEntityValid( entity ) )
			{
				complete();
				return;
			}

			if( checkAllConditions( entity ) )
			{
				ForwardingEntity checkEntity = null;
				
				if( myActionTarget == SystemStrings.str_byVar )
				{
					BlackboardComponent entityLogicComponent = entity.GetComponent<BlackboardComponent>( BlackboardComponent.index );
					// A value that is not a ForwardingEntity, or a missing blackboard, leaves the
					// target null, so nothing nested runs.
					if( entityLogicComponent != null )
						checkEntity = entityLogicComponent.myBlackboard.get( myVar ) as ForwardingEntity;
				}
				else
				{
					checkEntity = entity;
				}

				if( checkEntity != null && checkEntity.isAlive() )
				{
					if( LabelComponent.IsLabeledWith( checkEntity, myLabel ) )
					{
						// Returning here leaves the callback to the nested actions instead of
						// calling it a second time below.
						ActionBase.processAllActions( feature, myActions, checkEntity, complete );
						return;
					}
				}
			}
			
			complete();
		}
	}
}
