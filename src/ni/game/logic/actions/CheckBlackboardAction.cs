/*
 * Runs a nested list of actions against either the acting entity or an entity stored in its
 * blackboard. In normal mode the nested actions run on that target only if it exists and is alive,
 * optionally after removing the variable from the target's blackboard. In revert mode they run on
 * the original entity, and only when the target is missing or dead. Whenever nested actions run,
 * they are given complete and the method returns instead of calling it itself.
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
	public class CheckBlackboardAction : ActionBase
	{
		private ActionList<ActionBase> myActions = new ActionList<ActionBase>( 8 );

		private Str myVar;
		private Str myActionTarget;
		private bool myIsClear;
		private bool myRevert;
		


		public override ActionBase createInstance()
		{
			return new CheckBlackboardAction();
		}

		public override void loadFromJson( JsonSerializer actionJson )
		{
			base.loadFromJson( actionJson );

			this.myVar = actionJson.getStr( "var" );
			this.myIsClear = actionJson.getBool( "clear", false );
			this.myRevert = actionJson.getBool( "revert", false );
			this.myActionTarget = actionJson.getStr( "actionTarget" );
			
			JsonSerializer.Array actions = actionJson.getArray( "actions" );
			if( actions != null )
			{
				for( int i = 0; i < actions.size(); i++ )
				{
					JsonSerializer json = actions.getItem( i );
					// Each array item becomes a child action through ActionFabric, in array order.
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
				BlackboardComponent clearComponent = null;
				
				BlackboardComponent entityLogicComponent = entity.GetComponent<BlackboardComponent>( BlackboardComponent.index );
				// With "byVar", the blackboard value under var must be a ForwardingEntity; any
				// other type, or a missing blackboard, leaves the target null.
				if( myActionTarget == SystemStrings.str_byVar )
				{
					if( entityLogicComponent != null )
					{
						checkEntity = entityLogicComponent.myBlackboard.get( myVar ) as ForwardingEntity;
						if( checkEntity != null ) clearComponent = checkEntity.GetComponent<BlackboardComponent>( BlackboardComponent.index );
					}
				}
				else
				{
					checkEntity = entity;
					clearComponent = entityLogicComponent;
				}

				if( myRevert )
				{
					if( checkEntity == null || !checkEntity.isAlive() ) 
					{
						ActionBase.processAllActions( feature, myActions, entity, complete );
						return;
					}
				}
				else
				{
					if( checkEntity != null && checkEntity.isAlive() )
					{
						// In byVar mode this removes var from the target's own blackboard, not the
						// acting entity's. Clear is not applied in revert mode.
						if( myIsClear && clearComponent != null ) clearComponent.myBlackboard.remove( myVar );
						ActionBase.processAllActions( feature, myActions, checkEntity, complete );
						return;
					}
				}
			}
			
			complete();
		}
	}
}
