/*
 * Changes an entity's transform, animation FPS and shader colour values, either at once or through
 * a tween. loadFromJson stores each target value together with a flag, and only flagged parameters
 * are touched later. With a zero duration, process applies the targets and completes immediately.
 * Otherwise it snapshots the current values and builds a tween running from 1 to 0 that blends
 * each snapshot toward its target on every update; complete is called only from the tween's end
 * callback. A destroy hook on the mesh animator stops a tween that is still running.
 */
using System;
using App;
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
using UnityEngine;

namespace ni.game.logic.actions
{
	public class ChangeParametersAction : ActionBase
	{
		private int myFPS;
		private float myScaleX;
		private float myScaleY;
		private float myAngle;
		private float myXZAngle;
		private float myHue;
		private float mySaturation;
		private float myLightness;
		private float myAlpha;
		private float myRedTint;
		private float myGreenTint;
		private float myBlueTint;
		private float myAlphaTint;
		private float myXOffset;
		private float myYOffset;
		private float myZOffset;
		private float myScalePercentage;
		
		/// <summary>
		/// Each flag holds the bool returned by the JSON read of its value; process only touches a
		/// parameter whose flag is set.
		/// </summary>
		private bool isFPSChanged;
		private bool isScaleXChanged;
		private bool isScaleYChanged;
		private bool isAngleChanged;
		private bool isXZAngleChanged;
		private bool isHueChanged;
		private bool isSaturationChanged;
		private bool isLightnessChanged;
		private bool isAlphaChanged;
		private bool isRGBTChanged;
		private bool isXOffsetChanged;
		private bool isYOffsetChanged;
		private bool isZOffsetChanged;
		private bool isScalePercentageChanged;

		/// <summary>
		/// Name of the easing curve, turned into a function by getTweenFunction.
		/// </summary>
		private string myTween;
		/// <summary>
		/// 0 applies the change instantly; any other value is divided by 1000 for the tween, e.g.
		/// 750 becomes 0.75.
		/// </summary>
		private int myDuration;
		/// <summary>
		/// When set, a target scale keeps the sign of a currently negative scale; see
		/// getResultScaleX.
		/// </summary>
		private bool myKeepFlip;

		public override ActionBase createInstance()
		{
			return new ChangeParametersAction();
		}

		public override void loadFromJson( JsonSerializer json )
		{
			base.loadFromJson( json );

			isFPSChanged = json.getInt( "fps", out myFPS, 0 );
			isScaleXChanged = json._getFloat( "scaleX", out myScaleX, 1 );
			isScaleYChanged = json._getFloat( "scaleY", out myScaleY, 1 );
			isAngleChanged = json._getFloat( "angle", out myAngle, 0 );
			isXZAngleChanged = json._getFloat( "xzAngle", out myXZAngle, 0 );
			isXOffsetChanged = json._getFloat( "xOffset", out myXOffset, 0 );
			isYOffsetChanged = json._getFloat( "yOffset", out myYOffset, 0 );
			isZOffsetChanged = json._getFloat( "zOffset", out myZOffset, 0 );
			isScalePercentageChanged = json._getFloat( "scalePercentage", out myScalePercentage, 1 );

			// These channels are read as integers and turned into floats by the NumericConversions
			// helpers. Alpha defaults to 100, the others to 0.
			int hue = 0;
			isHueChanged = json.getInt( "hue", out hue, 0 );
			myHue = NumericConversions.IntToFloat( hue );
			int saturation = 0;
			isSaturationChanged = json.getInt( "saturation", out saturation, 0 );
			mySaturation = NumericConversions.HundredthsToFloat( saturation );
			int lightness = 0;
			isLightnessChanged = json.getInt( "lightness", out lightness, 0 );
			myLightness = NumericConversions.CentsToFloat( lightness );
			int alpha = 0;
			isAlphaChanged = json.getInt( "alpha", out alpha, 100 );
			myAlpha = NumericConversions.PercentToFloat( alpha );
			
			// The read comes before || so every tint lookup runs and fills its field; with the
			// operands swapped, short-circuiting would skip the remaining reads once one tint was
			// found. If any tint is set, all four are applied together, each with whatever its
			// read produced (passed defaults 1, 1, 1 and 0).
			isRGBTChanged = json._getFloat( "redTint", out myRedTint, 1.0f );
			isRGBTChanged = json._getFloat( "greenTint", out myGreenTint, 1.0f ) || isRGBTChanged;
			isRGBTChanged = json._getFloat( "blueTint", out myBlueTint, 1.0f ) || isRGBTChanged;
			isRGBTChanged = json._getFloat( "alphaTint", out myAlphaTint, 0.0f ) || isRGBTChanged;

			// A missing tween key selects the exponential ease-out curve.
			myTween = json.getString( "tween", "EaseExponential.easeOut" );
			myDuration = json.getInt( "duration", 0 );

			myKeepFlip = json.getBool( "keepFlip", false );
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
				// Neither component is null-checked, so the entity must have both an
				// ObjectTransform and a MeshAnimationComponent.
				ObjectTransform tdc = entity.GetComponent<ObjectTransform>( ObjectTransform.index );
				MeshAnimationComponent meshAnimatorComponent = entity.GetComponent<MeshAnimationComponent>( MeshAnimationComponent.index );
				MeshAnimator meshAnimator = meshAnimatorComponent.Animator();

				// Current HSBA is read once. It is the tween's starting colour and also the value
				// kept for any channel that isn't flagged.
				Vector4 oldHSBA = meshAnimator.rendererHolder.getHSBA();
				Vector4 newRGBT = new Vector4( myRedTint, myGreenTint, myBlueTint, myAlphaTint );

				if( myDuration != 0 )
				{
					// Start values are captured before the tween exists, so each update blends
					// from this snapshot, not from the previous frame. Deltas are target minus
					// start, e.g. an angle target of 90 from 30 gives 60.
					float oldScaleX = tdc.GetScaleX();
					float oldScaleY = tdc.GetScaleY();
					
					float deltaScaleX = getResultScaleX( tdc ) - oldScaleX;
					float deltaScaleY = getResultScaleY( tdc ) - oldScaleY;
					float deltaAngle = ( myAngle - tdc.GetXYAngle() );
					float deltaXZAngle = ( myXZAngle - tdc.GetXZAngle() );
					float deltaFPS = ( myFPS - meshAnimator.getCurrentSequenceFPS() );
					float deltaHue = ( myHue - oldHSBA.x );
					float deltaSaturation = ( mySaturation - oldHSBA.y );
					float deltaLightness = ( myLightness - oldHSBA.z );
					float deltaAlpha = ( myAlpha - oldHSBA.w );
					float oldX = tdc.x;
					float oldY = tdc.y;
					float oldZ = tdc.z;
					Vector4 deltaRGBT = newRGBT - meshAnimator.rendererHolder.getRGBT(); 

					// The tween value v runs from 1 to 0, so target - delta*v starts at the old
					// value and ends at the target. For the angle above, v = 1 gives 30, v = 0.5
					// gives 60 and v = 0 gives 90. Scale and offsets use old + delta*(1 - v),
					// which traces the same path.
					ITweener tween = new FloatTween(
						myDuration / 1000.0f,
						1,
						0,
						getTweenFunction( myTween ),
						( System.Object value ) =>
						{
							var v = (float)value; 

							if( isFPSChanged ) {
								// The int cast truncates the FPS on each update.
								var newFPS = ( myFPS - (int)( deltaFPS * v ) );
								meshAnimator.setCurrentSequenceFPS( newFPS );
							}
							if(  isScaleXChanged && isScaleYChanged ) {
								var newScaleX = oldScaleX + ( deltaScaleX ) * ( 1 - v );
								var newScaleY = oldScaleY + ( deltaScaleY ) * ( 1 - v );
								tdc.SetScale( newScaleX, newScaleY );
							}
							else if( isScaleXChanged ) {
								var newScaleX = oldScaleX + ( deltaScaleX ) * ( 1 - v );
								tdc.SetScale( newScaleX, oldScaleY );
							}
							else if( isScaleYChanged ) {
								var newScaleY = oldScaleY + ( deltaScaleY ) * ( 1 - v );
								tdc.SetScale( oldScaleX, newScaleY );
							}
							else if( isScalePercentageChanged ) {
								tdc.SetScale( oldScaleX * myScalePercentage , oldScaleY * myScalePercentage  );
							}
							if( isAngleChanged ) {
								var newAngle = myAngle - deltaAngle * v;
								tdc.SetXYAngle( newAngle );
							}
							if( isXZAngleChanged ) {
								var newXZAngle = myXZAngle - deltaXZAngle * v;
								tdc.SetXZAngle( newXZAngle );
							}
							// The position is rebuilt from the snapshot using the offsets read for
							// all three axes, including any unflagged ones.
							if( isXOffsetChanged || isYOffsetChanged || isZOffsetChanged ) {
								tdc.SetPosition( oldX + myXOffset * (1 - v), oldY + myYOffset * (1 - v), oldZ + myZOffset * (1 - v) );
							}
							bool changedShader = false;
							if( isHueChanged || isSaturationChanged || isLightnessChanged || isAlphaChanged ) {
								var newHue = ( myHue - deltaHue * v );
								var newSaturation = ( mySaturation - deltaSaturation * v );
								var newLightness = ( myLightness - deltaLightness * v );
								var newAlpha = ( myAlpha - deltaAlpha * v );
								
								meshAnimator.rendererHolder.setHSBA( new Vector4(
									isHueChanged ? newHue : oldHSBA.x,
									isSaturationChanged ? newSaturation : oldHSBA.y,
									isLightnessChanged ? newLightness : oldHSBA.z,
									isAlphaChanged ? newAlpha : oldHSBA.w )
								);
								changedShader = true;
							}
							if( isRGBTChanged ) {
								var newRGBT2 = newRGBT - ( deltaRGBT * v );
								meshAnimator.rendererHolder.setRGBT( newRGBT2 );
								changedShader = true;
							}

							// The shader is refreshed once per update, and only if a colour value
							// changed.
							if( changedShader ) meshAnimator.rendererHolder.updateShader();
						},
						true
					);

					// complete is deferred to the tween's end callback rather than called now.
					tween.SetCallback( () =>
					{
						complete();
					} );

					// Hook when Entity destroyed
					meshAnimator.addDestroyHandler( new HookHandler( () =>
					{
						// When the mesh animator is torn down, only a tween that is still running
						// is stopped and destroyed.
						if( tween.IsRunning() )
						{
							tween.Stop( false );
							tween.destroy( false );
						}
					} ), null );

					tween.Rewind();
					TweenManager.addTween( tween );
				}
				else
				{
					if( isFPSChanged ) meshAnimator.setCurrentSequenceFPS( myFPS );

					// Either axis flag sets both axes, and getResultScale returns the current
					// value for the unflagged one. For example, only scaleX 2 on a 1 by 3 object
					// gives 2 by 3.
					if( isScaleXChanged || isScaleYChanged ) {
						tdc.SetScale( getResultScaleX( tdc ), getResultScaleY( tdc ) );
					}
					else if( isScalePercentageChanged ) {
						tdc.SetScale( tdc.GetScaleX() * myScalePercentage , tdc.GetScaleY() * myScalePercentage );
					}
					if( isAngleChanged ) tdc.SetXYAngle( myAngle );
					if( isXZAngleChanged ) tdc.SetXZAngle( myXZAngle );
					// Offsets add to the current position, so repeated runs keep moving the
					// entity.
					if( isXOffsetChanged || isYOffsetChanged || isZOffsetChanged ) tdc.SetPosition( tdc.x + myXOffset, tdc.y + myYOffset, tdc.z + myZOffset );
					bool changedShader = false;
					if( isHueChanged || isSaturationChanged || isLightnessChanged || isAlphaChanged )
					{
						meshAnimator.rendererHolder.setHSBA( new Vector4(
							isHueChanged ? myHue : oldHSBA.x,
							isSaturationChanged ? mySaturation : oldHSBA.y,
							isLightnessChanged ? myLightness : oldHSBA.z,
							isAlphaChanged ? myAlpha : oldHSBA.w )
						);
						changedShader = true;
					}
					if( isRGBTChanged )
					{
						meshAnimator.rendererHolder.setRGBT( newRGBT );
						changedShader = true;
					}
					if( changedShader ) meshAnimator.rendererHolder.updateShader();
					complete();
				}
			}
			else
			{
				complete();
			}
		}

		/// <summary>
		/// Maps the tween name to an easing function; any unlisted name, a misspelled one included,
		/// falls back to linear.
		/// </summary>
		private InterpolateFunction getTweenFunction( string tweenString )
		{
			switch( tweenString )
			{
				case "EaseExponential.easeIn":
					return EaseExponential.easeIn;
				case "EaseExponential.easeOut":
					return EaseExponential.Standard;
				case "EaseExponential.easeInOut":
					return EaseExponential.easeInOut;
				case "EaseExponential.easeOutIn":
					return EaseExponential.easeOutIn;
				case "EaseQuadratic.easeIn":
					return EaseFunctions2.EaseIn;
				case "EaseQuadratic.easeOut":
					return EaseFunctions.QuadOut;
				case "EaseQuadratic.easeInOut":
					return EaseFunctions2.QuadInOut;
				case "EaseQuadratic.easeOutIn":
					return EaseFunctions.easeOutIn;
				case "EaseLinear.easeNone":
					return EaseFunctions2.Linear;
				default:
					return EaseFunctions2.Linear;
			}
		}

		/// <summary>
		/// Returns the target X scale when its flag is set, else the current one. With keepFlip, a
		/// current scale of -1 and a target of 2 gives -2, so a mirrored object stays mirrored; a
		/// positive current scale gets 2 unchanged.
		/// </summary>
		private float getResultScaleX( ObjectTransform tdc )
		{
			if( isScaleXChanged )
			{
				if( myKeepFlip )
				{
					if( tdc.GetScaleX() < 0 )
					{
						return -myScaleX;
					}
				}
			
				return myScaleX;
			}
			return tdc.GetScaleX();
		}
		
		/// <summary>
		/// Same rule as getResultScaleX, applied to the Y axis.
		/// </summary>
		private float getResultScaleY( ObjectTransform tdc )
		{
			if( isScaleYChanged )
			{
				if( myKeepFlip )
				{
					if( tdc.GetScaleY() < 0 )
					{
						return -myScaleY;
					}
				}
			
				return myScaleY;
			}
			return tdc.GetScaleY();
		}
	}
}
