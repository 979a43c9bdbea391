/*
 * When its conditions pass on a valid entity, writes the loaded description Str into the entity's
 * blackboard under the description-text key. The callback is invoked once on every path, whether
 * or not anything was written.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.events;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;


namespace ni.game.logic.actions
{
	public class ChangeDescriptionAction : ActionBase
	{
		private Str myDescription;


		public override ActionBase createInstance()
		{
			return new ChangeDescriptionAction();
		}

		public override void loadFromJson( JsonSerializer json )
		{
			base.loadFromJson( json );
			this.myDescription = json.getStr( "description" );
		}

		public override void process(features.FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
		{
			base.process( feature, entity, complete );

			if( !EntityUtils.isEntityValid( entity ) )
			{
				complete();
				return;
			}

			// A failed condition still falls through to complete(), so the action chain continues.
			if( checkAllConditions( entity ) )
			{
				
				entity.GetComponent<BlackboardComponent>( BlackboardComponent.index ).myBlackboard.set( SystemStrings.str_descriptionText, myDescription );
			}
			
			complete();
		}
	}
}
