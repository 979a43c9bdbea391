/*
 * Starts a tween that clears one fog layer on the first entity registered under the action's
 * object name. The tween is stored in that entity's TweenController under a per-layer name, so a
 * new run for the same layer destroys the old tween first. Its duration comes from a level string
 * or defaults to 5. complete is called at once, without waiting for the tween.
 */
using System.Collections.Generic;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using Tweening;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;

namespace ni.game.logic.actions
{
	public class clearFOWAction : ActionBase
	{
		private int myIndex;

		private Str myCustomTime;

		public override ActionBase createInstance()
		{
			return new clearFOWAction();
		}

		public override void loadFromJson( JsonSerializer actionJson )
		{
			base.loadFromJson( actionJson );
			this.myIndex = actionJson.getInt( "index", 0 );
			this.myCustomTime = actionJson.getStr( "customTime" );
		}

		public override void process( FeatureBase feature, ForwardingEntity entity, ActionCallback complete )
		{
			base.process( feature, entity, complete );
			if( !EntityUtils.isEntityValid( entity ) )
			{
				complete();
				return;
			}
			if( checkAllConditions( entity ) )
			{
				base.process( feature, entity, complete );
				List<ForwardingEntity> objs = NameComponent.GetOrCreateNamedEntities( myObjName ); // Gets the list of objects with the same name
				if( objs.Count > 0 )
				{
					// Tween names depend only on the layer, e.g. index 2 gives "fow2", so
					// different layers keep separate tweens.
					Str tweenName = Str.create("fow" + myIndex.ToString());
					ForwardingEntity obj = objs[ 0 ];
					MeshAnimator meshAnimator = obj.GetComponent<MeshAnimationComponent>( MeshAnimationComponent.index ).Animator();
					TweenController tweensHolderComponent = obj.GetComponent<TweenController>( TweenController.index );

					ITweener createdTween = tweensHolderComponent.FindTween( tweenName );
					if( createdTween != null )
					{
						createdTween.destroy( false );
					}
					
					// The value runs from 1 down to 0 along a quadratic in-out curve and is passed
					// with the layer index to clearFOWLayer on each update.
					createdTween = new FloatTween( tryGetLevelString( myCustomTime, 5), 1f, 0f, EaseFunctions2.QuadInOut,
						 ( value ) =>
						 {
							float val = (float)value;
						 	meshAnimator.clearFOWLayer( myIndex, val );
						 }, true );
					tweensHolderComponent.AddTween( tweenName, createdTween );

					TweenManager.addTween( createdTween );
				}
			}
			complete();
		}

		/// <summary>
		/// Reads the level string named by levelString and divides it by 1000, e.g. "2500" gives
		/// 2.5. An empty name or an empty level string returns the default.
		/// </summary>
		private float tryGetLevelString(Str levelString, float defaultValue)
		{
			if( !Str.isNullOrEmpty( levelString ) ) {
				Str levelStr = LevelObject.getLevelObject().getLevelString( levelString );
				if( levelStr != Str.Empty )
					return NIMathUtils.ParseToFloat( levelStr.ToString() ) / 1000f;
			}
			return defaultValue;
		}
	}
}
