/*
 * Switches an entity's mesh animator to a configured sequence and can also move its camera.
 * loadFromJson reads the sequence, the switch mode, a camera index, an in-length and a
 * speed-coefficient key; the in-length is either a number or a "$"-prefixed variable name. process
 * then sets the in-sequence length and switches the sequence in one of three ways: directly, after
 * the animation component stops, or by force. It calls complete without waiting for any deferred
 * switch.
 */
using System;
using Audio;
using Editor;
using EditorEvents;
using Tweening;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions
{
	public class ChangeMeshAnimator : ActionBase
	{
		/// <summary>
		/// -1 means no camera change; process only acts on values of 0 or more.
		/// </summary>
		private int myIndexCamera = -1;

		private Str mySequence;
		private int myInLength;
		private Str myInLengthVarName;

		private bool myPlayOutAnimation = true;
		private bool myForceSwitchSequence;

		private Str mySpeedCoeff;
		
		private SequenceSwitchType mySequenceSwitchType;


		public Str getSequence()
		{
			return mySequence;
		}

		public override ActionBase createInstance()
		{
			return new ChangeMeshAnimator();
		}

		public override void loadFromJson( JsonSerializer json )
		{
			base.loadFromJson( json );

			mySequence = json.getStr( "sequence" );
			
			string sequenceSwitch = json.getString( "sequenceSwitch", "" );
			// Only the exact text "New" is recognised; any other or missing value leaves the enum
			// at its default.
			if( sequenceSwitch == "New" ) mySequenceSwitchType = SequenceSwitchType.New;
			
			myIndexCamera = json.getInt( "camera", -1 );

			string inLength = json.getString( "inLength", "" );
			// A leading "$" stores the rest as a variable name, e.g. "$openTime" keeps "openTime",
			// and the number is looked up on every process call. Otherwise the same key is read
			// again as an integer, defaulting to 0.
			if( inLength.StartsWith( "$" ) ) myInLengthVarName = Str.create( inLength.Substring( 1 ) );
			else	myInLength = json.getInt( "inLength", 0 );

			myForceSwitchSequence = json.getBool( "forceSwitchSequence", false );
			myPlayOutAnimation = json.getBool( "playOutAnimation", false );

			mySpeedCoeff = json.getStr( "speedCoeff", SystemStrings.str_none );
		}

		private int getInLength()
		{
			// A stored variable name wins over the literal length.
			if( !Str.isNullOrEmpty( myInLengthVarName ) ) return GameContext.logicManager.getVariableValueAsInt( myInLengthVarName );
			
			return myInLength;
		}

		public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
		{
			base.process( feature, entity, complete );

			if( !EntityUtils.isEntityValid( entity ) )
			{
				complete();
				return;
			}

			if( checkAllConditions( entity ) )
			{
				MeshAnimationComponent meshAnimatorComponent = entity.GetComponent<MeshAnimationComponent>( MeshAnimationComponent.index );
				if( meshAnimatorComponent != null )
				{
					if( !myForceSwitchSequence )
					{
						int inLength = getInLength();
						
						// A length of 0 leaves the animator's in-sequence length untouched.
						// Multiplied lengths are truncated by the int cast, e.g. 500 with a
						// coefficient of 1.5 gives 750, and 100 with 0.335 gives 33. A speedCoeff
						// matching none of the four keys makes no call.
						if( inLength != 0 )
						{
							MeshAnimator animator = meshAnimatorComponent.Animator();
						
							if( mySpeedCoeff == SystemStrings.str_none ) animator.setInSequenceLength( mySequence, inLength );
							else if( mySpeedCoeff == SystemStrings.str_worker ) animator.setInSequenceLength( mySequence, (int)(inLength * EELevelObject.myWorkerJobSpeedCoeff) );
							else if( mySpeedCoeff == SystemStrings.str_character ) animator.setInSequenceLength( mySequence, (int)(inLength * EELevelObject.myCharacterJobSpeedCoeff) );
							else if( mySpeedCoeff == SystemStrings.str_timer ) animator.setInSequenceLength( mySequence, (int)(inLength * feature.timerCoeff) );
						}

						if( myPlayOutAnimation )
						{
							AnimationComponent deltaTimeUpdaterComponent = entity.GetComponent<AnimationComponent>( AnimationComponent.index );
							// The sequence switch waits for the stop callback, and playback
							// restarts after it; complete() below still runs straight away.
							deltaTimeUpdaterComponent.Stop( () =>
							{
								meshAnimatorComponent.Animator().setSequence( mySequence, mySequenceSwitchType );
								deltaTimeUpdaterComponent.StartPlaying();
							}, SequenceSwitchType.Normal );
						}
						else
						{
							meshAnimatorComponent.Animator().setSequence( mySequence, mySequenceSwitchType );
						}
					}
					else
					{
						// Forcing ignores the in-length and out-animation settings and replaces
						// the end-animation hook with an empty one.
						meshAnimatorComponent.Animator().setSequence( mySequence, SequenceSwitchType.Force );
						meshAnimatorComponent.Animator().setEndAnimationHook( () => {} );
					}
				}

				if( myIndexCamera >= 0 )
				{
					EntityUtils.setCamera( entity, myIndexCamera );
				}
			}
			
			complete();
		}
	}
}
