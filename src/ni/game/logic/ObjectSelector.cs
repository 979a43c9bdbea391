/*
 * Places, updates and removes animated selector markers under selectable entities, and keeps a
 * per-name table of selector scale settings. Selectors are grouped by a selector name: selectsMap
 * maps each unwrapped entity to its selector entity, and selectCheckerMap maps it to a repeating
 * job, so one entity can carry one selector per name. addObjectSelector picks a sequence through
 * checkPathAndAction, takes an animator from MeshAnimatorPool, places it on the grid-ground layer,
 * starts a pulse tween on the entity and schedules a checker that keeps the sequence current.
 * removeObjectSelector cancels that job first and then returns the animator to the pool. Both
 * tables are emptied when a level unloads.
 */
using System.Collections.Generic;
using ni.animation.mesh;
using UnityEngine;

using ni.events;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using ni.game.based;
using ni.game.spots;
using ni.game.logic.features;
using ni.game.logic;
using ni.game.logic.workqueue;
using Tweening;
using Collections;
using EditorEvents;
using Editor;
using App;
using Audio;


namespace ni.game.logic
{

	public static class ObjectSelector
	{
		/// <summary>
		/// Outer key is the selector name; inner key is the unwrapped target entity and the value
		/// is the unwrapped selector entity. Removal stores null rather than deleting, so a null
		/// value means no selector.
		/// </summary>
		static readonly KeyValueMap<Str,  KeyValueMap<ForwardingEntity, ForwardingEntity> > selectsMap = new KeyValueMap<Str,  KeyValueMap<ForwardingEntity, ForwardingEntity> >();
		/// <summary>
		/// Same layout as selectsMap, but holding the checker job per entity; a null value means no
		/// job is running.
		/// </summary>
		static readonly KeyValueMap<Str,  KeyValueMap<ForwardingEntity, ScheduledJob> > selectCheckerMap = new  KeyValueMap<Str,  KeyValueMap<ForwardingEntity, ScheduledJob> >();

		static readonly Str str_selectorTween = Str.create ("selectorTween");
		/// <summary>
		/// An entity whose LabelComponent labels contain this gets a selector without the pulse
		/// tween on its own animator.
		/// </summary>
		static readonly Str str_blockHighlighting = Str.create ("blockHighlighting");

		/// <summary>
		/// Per-name scale settings read by loadRegistry and written by saveRegistry; lookups
		/// through getObjectSelectorRegistryItem add missing names at scale 1.
		/// </summary>
		static readonly Dictionary<Str, ObjectSelectorRegistryItem> ObjectSelectorRegistryRegistry = 
			new Dictionary<Str, ObjectSelectorRegistryItem> ();

		static readonly Str strConfigObjectSelectorRegistry = Str.create ("Config/objectSelectorRegistry");

		#region Creation and destruction
		static ObjectSelector ()
		{
			// The two selector tables belong to one level, so each level unload empties both maps.
			GameContext.eventRouter.registerListener<ni.game.based.LevelUnLoadedEvent> ((ni.game.based.LevelUnLoadedEvent evt) => cleanUp ());

		}

		static void cleanUp ()
		{
			selectsMap.clear ();
			selectCheckerMap.clear ();
		}
		#endregion

		#region Interface
		/// <summary>
		/// Removes the entity's selector under every selector name. Checkers are cancelled before
		/// selectors are released, the same order as removeObjectSelector.
		/// </summary>
		public static void removeAllSelectsForEntity(ForwardingEntity entity)
		{
			System.Collections.IEnumerator checkerEnumerator = selectCheckerMap.GetEnumerator();
			while ( checkerEnumerator.MoveNext() )
			{
				KeyValueMap<Str, KeyValueMap<ForwardingEntity, ScheduledJob>>.MapEntry checkerEntry = (KeyValueMap<Str, KeyValueMap<ForwardingEntity, ScheduledJob>>.MapEntry)checkerEnumerator.Current;
				if ( checkerEntry != null )
				{
					KeyValueMap<ForwardingEntity, ScheduledJob> checkers = checkerEntry.Value;
					if ( checkers != null )
					{
						// The entity is unwrapped so it matches the keys written by
						// addObjectSelector.
						removeSelectChecker( (ForwardingEntity)entity.Unwrap(), checkers);
					}
				}
			}
			
			System.Collections.IEnumerator selectsEnumerator = selectsMap.GetEnumerator();
			while ( selectsEnumerator.MoveNext() )
			{
				KeyValueMap<Str, KeyValueMap<ForwardingEntity, ForwardingEntity>>.MapEntry selectsEntry = (KeyValueMap<Str, KeyValueMap<ForwardingEntity, ForwardingEntity>>.MapEntry)selectsEnumerator.Current;
				if ( selectsEntry != null )
				{
					KeyValueMap<ForwardingEntity, ForwardingEntity> selects = selectsEntry.Value;
					if ( selects != null )
					{
						removeSelect( (ForwardingEntity)entity.Unwrap(), selects);
					}
				}
			}
		}
     

		/// <summary>
		/// Returns the inner table for a selector name, creating and storing an empty one on first
		/// use, so callers never get null.
		/// </summary>
		static KeyValueMap<ForwardingEntity, ForwardingEntity> getSelects(Str selectorName)
		{
			KeyValueMap<ForwardingEntity, ForwardingEntity> selects = selectsMap.get (selectorName);
			if (selects == null) {
				selects = new KeyValueMap<ForwardingEntity, ForwardingEntity> ();
				selectsMap.set (selectorName, selects);
			}

			return selects;
		}       

		/// <summary>
		/// Same lazily created lookup as getSelects, but for checker jobs.
		/// </summary>
		static KeyValueMap<ForwardingEntity, ScheduledJob> getSelectChecker (Str selectorName)
		{
			KeyValueMap<ForwardingEntity, ScheduledJob> checkers = selectCheckerMap.get (selectorName);
			if (checkers == null) {
				checkers = new KeyValueMap<ForwardingEntity, ScheduledJob> ();
				selectCheckerMap.set (selectorName, checkers);
			}

			return checkers;
		}
     
		/// <summary>
		/// Finds a world z for the selector, halfway between the object's bottom and the nearest
		/// top of an object it overlaps. Layers are scanned from the entity's own layer down to 0.
		/// A candidate counts only when its position z lies above bottomZ and the two max AABBs
		/// intersect. Example: bottomZ 10 with candidates at z 14 and 12 gives minDeltaZ 2 and z
		/// 11. Returns false, with z left at 0, when nothing overlaps or either object is dead.
		/// </summary>
		private static bool getSelectorZ (ni.game.based.EELevelObject lo, ForwardingEntity entity, ni.game.based.BaseObject obj, out float z)
		{
			z = 0;
			if (!entity.isAlive () || !obj.isAlive ())
				return false;

			Bounds baseObjectMaxAABB = obj.calculateMaxAABB ();

			ObjectTransform entityTransformable = entity.GetComponent<ObjectTransform> (ObjectTransform.index);

			Vector3 basePosition = obj.transform.position;
			// calculateBottomLocalZ is an offset from the object's position, so the sum is the
			// bottom in world z.
			float bottomZ = basePosition.z + obj.calculateBottomLocalZ();

			bool found = false;
			float minDeltaZ = float.MaxValue;
			for(int i = entityTransformable.GetLayer(); i >= 0; i--)
			{
				IIndexedCollection<ForwardingEntity> layerEntities = lo.getEntities (i);
				for (int j = layerEntities.size () - 1; j >= 0; j--)
				{
					ForwardingEntity otherEntity = layerEntities.get (j);
					// Spot entities are never treated as objects the selector can sit under.
					if( otherEntity.isAlive () && otherEntity.GetComponent<SpotComponent>(SpotComponent.index) == null )
					{
						ObjectTransform otherEntityTransformable = otherEntity.GetComponent<ObjectTransform> (ObjectTransform.index);
					
						if (otherEntityTransformable != null) {
							ni.game.based.BaseObject otherObj = otherEntityTransformable.GetBaseObject();
							if (otherObj == null)
								continue;

							Vector3 otherBasePosition = otherObj.transform.position;
							float otherTopZ = otherBasePosition.z;
							if(otherObj != null && otherObj.isAlive () && bottomZ < otherTopZ && ni.game.based.BaseObject.areIntersected(basePosition, baseObjectMaxAABB, otherBasePosition, otherObj.calculateMaxAABB()))
							{
								float deltaZ = otherTopZ - bottomZ;
								if(minDeltaZ > deltaZ)
								{
									minDeltaZ = deltaZ;
									found = true;
								}
							}
						}
					}
				}
                // This is checked after each whole layer, so lower layers are searched only when
                // nothing on the layers above overlapped.
                if (found)
                {
                    z = bottomZ + minDeltaZ / 2; // middle offset from base z
					return true;
                }
			}

			return false;
		}

		/// <summary>
		/// Attaches a selector under selectorName unless the entity already has one under that
		/// name. It exits without change when the entity has no MeshAnimationComponent or
		/// checkPathAndAction returns null. A non-empty customSelectorResourceName supplies an
		/// animator playing its own default sequence; otherwise a pooled small or big selector
		/// plays the computed sequence.
		/// </summary>
		public static void addObjectSelector(Str selectorName, ForwardingEntity entity, Str customSelectorResourceName = null)
		{
			KeyValueMap<ForwardingEntity, ForwardingEntity> selects = getSelects(selectorName);
			if (selects.get ((ForwardingEntity)entity.Unwrap()) != null)
				return;

			MeshAnimationComponent renderableComponent = entity.GetComponent<MeshAnimationComponent> (MeshAnimationComponent.index);

			if (renderableComponent == null)
				return;

            bool isSmall = false;
            MeshAnimator objMA = renderableComponent.Animator();
			// When the animator has a shadow, the shadow is the object measured by getSelectorZ.
			MeshAnimator parentMA = objMA; // for z-Sorting
			if ( parentMA.getShadow () != null )
			{
				parentMA = parentMA.getShadow ()as MeshAnimator;
			}
			
			Str sequence = checkPathAndAction (entity, out isSmall);
			if (sequence == null)
				return;
			
			Entity selectorEntity = null;
			// A custom animator takes precedence over both default selectors below, but a
			// small-selector dot still applies the small scale factors to it.
			if (!Str.isNullOrEmpty (customSelectorResourceName))
			{
				MeshAnimator myMesh = ni.game.based.MeshAnimatorPool.popMeshAnimator (customSelectorResourceName, false);
				myMesh.setSequence (myMesh.getDefaultSequence (), SequenceSwitchType.Normal);
				selectorEntity = myMesh.getEntity ();
			}
			
			// Selector scale starts from the label component's per-entity corrections. The
			// target's absolute scale multiplies them later, so mirrored entities still get a
			// positive selector scale.
			LabelComponent entityDollyPositionable = entity.GetComponent<LabelComponent> (LabelComponent.index);
			float scaleXCorrection = entityDollyPositionable.GetSelectorScaleX();
			float scaleYCorrection = entityDollyPositionable.GetSelectorScaleY();

            // Dot choice: a small-selector dot first, then a big-selector dot. When neither
            // exists, isSmall from the descriptor's selector type decides.
            Dot dot = DotComponent.FindDotOnEntity(entity, SystemStrings.str_smallSelector);

			if (dot == null) {
				dot = DotComponent.FindDotOnEntity(entity, SystemStrings.str_bigSelector);

				if ( dot != null && selectorEntity == null ) {
					MeshAnimator anim = ni.game.based.MeshAnimatorPool.popMeshAnimator (SystemStrings.str_selectorMAName, false);
					anim.setSequence(sequence, SequenceSwitchType.Normal);
					selectorEntity = anim.getEntity ();
				}
			}
			else
			{
                if (selectorEntity == null)
				{   
					MeshAnimator anim = ni.game.based.MeshAnimatorPool.popMeshAnimator (SystemStrings.str_selectorSmallMAName, false);
					selectorEntity = anim.getEntity ();
					anim.setSequence(sequence, SequenceSwitchType.Normal);
				}
				scaleXCorrection *= GameSettings.SmallSelectorScaleX();
				scaleYCorrection *= GameSettings.SmallSelectorScaleY();
			}

			// Reached only with no dot and no custom animator.
			if(dot == null && selectorEntity == null)
			{
                if(isSmall)
                {
                    MeshAnimator anim = ni.game.based.MeshAnimatorPool.popMeshAnimator(SystemStrings.str_selectorSmallMAName, false);
                    selectorEntity = anim.getEntity();
                    anim.setSequence(sequence, SequenceSwitchType.Normal);
                    scaleXCorrection *= GameSettings.SmallSelectorScaleX();
                    scaleYCorrection *= GameSettings.SmallSelectorScaleY();
                }
                else
                {
                    MeshAnimator anim = ni.game.based.MeshAnimatorPool.popMeshAnimator(SystemStrings.str_selectorMAName, false);
                    selectorEntity = anim.getEntity();
                    anim.setSequence(sequence, SequenceSwitchType.Normal);
                }
            }
			// Both sides are unwrapped, so any wrapper of the same entity finds this entry.
			selects.set ((ForwardingEntity)entity.Unwrap(), (ForwardingEntity)selectorEntity.Unwrap ());
			
			MeshAnimationComponent selectorGameObject = selectorEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
			MeshAnimator selectorMA = selectorGameObject.Animator();
			ni.game.based.EELevelObject lo = (ni.game.based.EELevelObject)ni.game.based.LevelObject.getLevelObject();
			// The selector is parented to the grid-ground layer, which is why that layer's local
			// position is added to x and y below.
			lo.GridgroundLayer.addChild(selectorMA, Vector3.zero, false);
			
			ObjectTransform selectorTransform = selectorEntity.GetComponent<ObjectTransform> (ObjectTransform.index);
			ObjectTransform entityTransform = entity.GetComponent<ObjectTransform> (ObjectTransform.index);
			selectorTransform.SetScale (scaleXCorrection * Mathf.Abs(entityTransform.GetScaleX()), scaleYCorrection * Mathf.Abs(entityTransform.GetScaleY()));
			selectorTransform.ApplyTransform();

			// manual layout for big selector
			if (dot != null) {
				// With a dot, the selector sits at the dot's computed position instead of at the
				// entity's origin.
				Vector2 localDotPos = DotComponent.ComputeDotWorldPosition (entity, dot, null, false);
				selectorTransform.x = localDotPos.x;
				selectorTransform.y = localDotPos.y;
			} else {
				selectorTransform.x = entityTransform.x;
				selectorTransform.y = entityTransform.y;
			}
			
			Vector3 localPosition = lo.GridgroundLayer.transform.localPosition;
			selectorTransform.x += localPosition.x;
			selectorTransform.y += localPosition.y;
			
			float selectorZ;
			// A found z is a world value, so LocalPosition is false. Otherwise z is the entity's z
			// plus a fixed 9 in local mode.
			if (getSelectorZ(lo, entity, parentMA, out selectorZ)) {
				selectorTransform.z = selectorZ;
				selectorTransform.LocalPosition = false;
			} else {
				// Z-offset completely manually, to be independant from model
				selectorTransform.z = entityTransform.z + 9;
				selectorTransform.LocalPosition = true;
			}
			
			// Applies the position and z set after the first call, which carried only the scale.
			selectorTransform.ApplyTransform();
			
			// color tweening
			if ( !entityDollyPositionable.myLabels.Contains(ObjectSelector.str_blockHighlighting))
			{
				// The pulse tween runs on the target's own animator, not on the selector.
				ITweener tween = TweenFactory.BuildEffectPulseSequence ( objMA, false );
				TweenManager.addTween ( tween );
				
				// Registered under str_selectorTween so removeSelect can take it and run it before
				// pooling; the copy on objMA covers the target being destroyed first. While objMA
				// is alive the tween is stopped and destroyed with false, otherwise it is
				// destroyed with the default call.
				selectorMA.addDestroyHandler( 
				                             delegate () {
					if(objMA.isAlive ())
					{
						tween.Stop(false);
						tween.destroy ( false );
					}
					else
					{
						tween.destroy ();
					}
				}
				, str_selectorTween);

				objMA.addDestroyHandler (
				                        delegate () {
					if(objMA.isAlive ())
					{
						tween.Stop(false);
						tween.destroy ( false );
					}
					else
					{
						tween.destroy ();
					}
				} );
			}
			// flag checker
			ScheduledJob job = null;
			// The checker is scheduled with 100 as its first argument. It cancels itself once the
			// entity or the selector animator is gone, and removes the whole selector when the
			// entity no longer qualifies.
			job = GameContext.gameplayProcessor.Schedule(
				100,	
				delegate() {
					if (!entity.isAlive () || selectorMA == null || !selectorMA.isAlive ())
					{
						GameContext.gameplayProcessor.Cancel(job);
						return;
					}
					
					// Re-runs the same rules as at creation, so a change in paths, actions or
					// color switches the sequence while the selector is shown.
					Str sequence2 = checkPathAndAction (entity, out isSmall);
					if (sequence2 == null)
					{
						GameContext.gameplayProcessor.Cancel(job );
						removeObjectSelector (selectorName, entity);  
						return;
					}
	
					// change sequence
					if ( customSelectorResourceName == null  &&  selectorMA.getCurrentSequenceName()  != sequence2)
					{
						int frame = selectorMA.getCurrentSequenceFrame();
						selectorMA.setSequence (sequence2, SequenceSwitchType.Normal);
						selectorMA.setFrame(frame);
					}
					

				},
				"selectChecker"
				);
			// Stored so removeObjectSelector and removeAllSelectsForEntity can cancel it.
			getSelectChecker (selectorName).set ((ForwardingEntity)entity.Unwrap(), job);
		}

		/// <summary>
		/// Cancels the checker first, then releases the selector. Both steps do nothing when the
		/// entity has no entry under this name.
		/// </summary>
		public static void removeObjectSelector(Str selectorName, ForwardingEntity entity)
		{
			removeSelectChecker((ForwardingEntity)entity.Unwrap(), getSelectChecker (selectorName));
			removeSelect((ForwardingEntity)entity.Unwrap(), getSelects (selectorName));
		}
		#endregion
		
		#region Helper functions

		/// <summary>
		/// Releases one selector. It clears the entry, runs the pulse-tween handler registered
		/// under str_selectorTween and returns the animator to MeshAnimatorPool under its own name.
		/// The handler is removed as it is taken, so it is not run again later through the
		/// animator's destroy handlers.
		/// </summary>
		private static void removeSelect(ForwardingEntity entity, KeyValueMap<ForwardingEntity, ForwardingEntity> selects)
		{
			ForwardingEntity selectEntity = selects.get (entity);
			
			if (selectEntity != null){
				selects.set (entity, null);
				
				MeshAnimationComponent selectEntityComponent = selectEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
				HookHandler hook = selectEntityComponent.Animator().getHandlerAndRemove (ObjectSelector.str_selectorTween);
			
				if(hook != null)
					hook.Invoke();

				MeshAnimatorPool.pushMeshAnimator (selectEntityComponent.Animator ().getName (), selectEntityComponent.Animator ());
			}
		}

		private static void removeSelectChecker(ForwardingEntity entity, KeyValueMap<ForwardingEntity, ScheduledJob> selectChecker)
		{
			ScheduledJob job = selectChecker.get (entity);
			if (job != null) {
				GameContext.gameplayProcessor.Cancel(job);
				selectChecker.set (entity, null);
			}
		}
		
		
		/// <summary>
		/// Chooses the selector sequence, or returns null when no selector should be shown. Null
		/// cases are editor mode, a dead entity, missing EntityBindings or descriptor, selector
		/// type no without str_forceSelector in the blackboard, and a menu with no features. Past
		/// the descriptor check, isSmall is true for any selector type other than big.
		/// </summary>
		private static Str checkPathAndAction(Entity entity, out bool isSmall)
		{
            isSmall = false;

			if (GameContext.isEditorMode() || !entity.isAlive ()  )
				return null;
			
			EntityBindings gdc = entity.GetComponent<EntityBindings>(EntityBindings.index);

			BlackboardComponent blackboardCmpnt = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

			if ( gdc == null ) {
				return null;
            }
			
			if (gdc.myGameObjectDescriptor == null)
				return null;

            isSmall = gdc.myGameObjectDescriptor.getSelectorType() != "big";

            if (gdc.myGameObjectDescriptor.getSelectorType() == "no" && !blackboardCmpnt.myBlackboard.containsKey(SystemStrings.str_forceSelector))
				return null;
			
			// define color at level editor
			Str color = getDefinedColor(entity);
			// A defined color overrides all feature checks: red gives str_idle2, green str_idle0
			// and yellow str_idle1. Any other color is logged, and evaluation continues with the
			// features.
			if (!Str.isNullOrEmpty(color)) {
				if (color == SystemStrings.str_red)
					return SystemStrings.str_idle2;
				else if (color == SystemStrings.str_green)
					return SystemStrings.str_idle0;
				else if (color == SystemStrings.str_yellow)
					return SystemStrings.str_idle1;
				else {
					GameContext.getLogger(LogLevel.error)?.log ("red", "Incorrect selector color: "+color + ", entity : " + ni.utils.EntityUtils.getEntityNameForLog(entity));
				}
			}
			
			// Without an ActorWorkFeature, the features menu is consulted, then a
			// BuyObjectFeature, and str_idle0 is the fallback.
			ni.game.logic.features.ActorWorkFeature image = EntityUtils.getActorWorkFeature(entity);
			
			if (image == null) {
				ni.game.logic.features.FeaturesMenuFeature menuFeature = gdc.myGameObjectDescriptor.getFeature (SystemStrings.str_featuresMenu) as  ni.game.logic.features.FeaturesMenuFeature;
				if( menuFeature != null )
				{
                    
					List<ni.game.logic.features.FeatureBase> validFeatures = menuFeature.getValidFeatures ();
					// With no valid features, the first menu entry is used. Its exact type must be
					// ActorWorkFeature, so a subclass also yields str_idle2.
					if(validFeatures.Count == 0)
					{
						ActionList<ni.game.logic.features.FeatureBase> featuresInMenu = menuFeature.getFeaturesInMenu ();
						if(featuresInMenu.isEmpty())
						{
							return null;
						}
						
						if( featuresInMenu.get(0).GetType() != typeof(ActorWorkFeature))
						{
							return SystemStrings.str_idle2;
						}
						
						// Falls through to getSequenceForActorWorkFeature with this feature.
						image = (ActorWorkFeature)featuresInMenu.get(0);
					}
					else
					{
						if( validFeatures[0].GetType() != typeof(ActorWorkFeature))
						{
							return SystemStrings.str_idle2;
						}
						// With valid features, the first must be exactly ActorWorkFeature, and
						// checkMenuFeatures then decides.
						return checkMenuFeatures(entity, validFeatures);
							
						
					}
				}
				else
				{
					ni.game.logic.features.BuyObjectFeature image2 = gdc.myGameObjectDescriptor.getFeature (SystemStrings.str_buyObject) as ni.game.logic.features.BuyObjectFeature;

					if (image2 != null)
					{
						// Buyable objects show str_idle1 when the purchase can't be done now, else
						// str_idle0.
						if(!image2.canDoActions (null))
						{
							return SystemStrings.str_idle1;
						}
						else
						{
							return SystemStrings.str_idle0;
						}
					}
					else
					{
						return SystemStrings.str_idle0;
					}
				}
			}
			
			return getSequenceForActorWorkFeature(entity, image, gdc);
		}
		
		/// <summary>
		/// Maps one ActorWorkFeature to a sequence. Impassable required paths give str_idle2,
		/// actions that are not possible give str_idle1, and otherwise the result is str_idle0. For
		/// a spot blocker, str_idle0 also needs a non-empty cost or at least one actor, so a
		/// blocker with no cost and zero actors gets str_idle1.
		/// </summary>
		private static Str getSequenceForActorWorkFeature(Entity entity, ni.game.logic.features.ActorWorkFeature actorWorkFeature,  EntityBindings gdc)
		{
			Str result;
			if( ni.game.logic.workqueue.WorkerBaseFeature.isAllRequiredPathsPassable(entity, actorWorkFeature) )
			{
				if (actorWorkFeature.canDoActions (null))
				{
					if(gdc.myGameObjectDescriptor.isSpotBlocker ())
					{
						if (actorWorkFeature.getCost().Count > 0 || actorWorkFeature.getTotalActorsCount() > 0)
							result = SystemStrings.str_idle0;
						else
							result = SystemStrings.str_idle1;
					}
					else
						result = SystemStrings.str_idle0;
				}
				else
				{
					result = SystemStrings.str_idle1;
				}
			}
			else
			{
				result = SystemStrings.str_idle2;
			}
			return result;
			
		}
		
		/// <summary>
		/// Menu variant of getSequenceForActorWorkFeature. Passability is checked only for the
		/// first feature. Any ActorWorkFeature in the list that meets the same action and
		/// spot-blocker rules returns str_idle0; if none does, the result is str_idle1.
		/// </summary>
		private static Str checkMenuFeatures(Entity entity, List<ni.game.logic.features.FeatureBase> featuresInMenu)
		{
			EntityBindings gdc = entity.GetComponent<EntityBindings>(EntityBindings.index);
			ActorWorkFeature actorWorkFeature = (ActorWorkFeature)featuresInMenu[0];
			if ( ni.game.logic.workqueue.WorkerBaseFeature.isAllRequiredPathsPassable(entity, actorWorkFeature) )
			{
				for(int i = 0; i < featuresInMenu.Count; ++i)
				{
					actorWorkFeature = featuresInMenu[i] as ActorWorkFeature;
					
					if(actorWorkFeature != null && actorWorkFeature.canDoActions (null))
					{
						if(gdc.myGameObjectDescriptor.isSpotBlocker ())
						{
							if (actorWorkFeature.getCost().Count > 0 || actorWorkFeature.getTotalActorsCount() > 0)
								return SystemStrings.str_idle0;
							
						}
						else
							return SystemStrings.str_idle0;
					}
				}
				
				return SystemStrings.str_idle1;
			}
			else
			{
				return SystemStrings.str_idle2;
			}
		}

		/// <summary>
		/// A blackboard str_definedSelectorColor entry takes precedence over the descriptor's
		/// selector color.
		/// </summary>
		private static Str getDefinedColor(Entity entity)
		{
			BlackboardComponent blackboardCmpnt = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
			
			if (blackboardCmpnt.myBlackboard.containsKey (SystemStrings.str_definedSelectorColor))
			{
				return (Str)blackboardCmpnt.myBlackboard.get(SystemStrings.str_definedSelectorColor);
			}
			else 
			{
				EntityBindings gdc = entity.GetComponent<EntityBindings>(EntityBindings.index);

				return gdc.myGameObjectDescriptor.getSelectorColor();
			}
		}
		#endregion Helper functions
		#region Registry

		/// <summary>
		/// Rebuilds the registry from the config text file; a missing file leaves it empty. A
		/// missing scaleX or scaleY reads as 1, entries without a name are skipped, and a repeated
		/// name overwrites the earlier scales because it reaches the same item.
		/// </summary>
		public static void loadRegistry()
		{
			ObjectSelectorRegistryRegistry.Clear ();
			JsonSerializer json = JsonSerializer.createFromTextFile (strConfigObjectSelectorRegistry, false);
			if( json != null )
			{
				JsonSerializer.Array array = json.getArray("objectsGlobalObjectSelector");
				for(int i = 0; i < array.size (); i ++)
				{
					Str name = array.getItem (i).getStr ("name");  
					float scaleX = (float)array.getItem (i).getFloat ("scaleX", 1);
					float scaleY = (float)array.getItem (i).getFloat ("scaleY", 1);
					if(!Str.isNullOrEmpty(name))
					{
						ObjectSelectorRegistryItem entry = getObjectSelectorRegistryItem(name);
						entry.ScaleX = scaleX; 
						entry.ScaleY = scaleY; 
					}
				}
			}
		}
		/// <summary>
		/// Writes the registry as JSON in sorted name order. It leaves out items at scale 1 on both
		/// axes and omits any single scale equal to 1, which loadRegistry's defaults restore.
		/// Example: scales 1 and 1.2 write only the name and scaleY.
		/// </summary>
		public static void saveRegistry ()
		{
			JsonSerializer json = new JsonSerializer();
			JsonSerializer.Array array = json.addArray("objectsGlobalObjectSelector");
			
			List<Str> keys = new List<Str>(ObjectSelectorRegistryRegistry.Keys);
			keys.Sort ();
			for (int i = 0; i < keys.Count; i++) {
				ObjectSelectorRegistryItem entry = getObjectSelectorRegistryItem(keys[i]);
				if(!entry.isDefault())
				{
					JsonSerializer item = array.addItem();
					item.add ("name", keys[i]);
					if(entry.ScaleX != 1)
						item.add ("scaleX", entry.ScaleX);
					if(entry.ScaleY != 1)
						item.add ("scaleY", entry.ScaleY);
				}
			}
			
			new TextFile ("Assets/Resources/Common/Config/objectSelectorRegistry.txt").WriteAll ( json.serialize() );
		}

		/// <summary>
		/// Never returns null: an unknown name gets a new item at scale 1, which stays in the
		/// registry.
		/// </summary>
		public static ObjectSelectorRegistryItem getObjectSelectorRegistryItem(Str name)
		{
			ObjectSelectorRegistryItem value;
			ObjectSelectorRegistryRegistry.TryGetValue(name, out value );
			if(value == null)
			{
				value = new ObjectSelectorRegistryItem();
				ObjectSelectorRegistryRegistry.Add(name, value);
			}
			return value;
		}
		#endregion Registry
	}
	/// <summary>
	/// Scale settings for one registry name; 1 on both axes counts as default and is not saved.
	/// </summary>
	public class ObjectSelectorRegistryItem
	{
		public float ScaleX = 1;
		public float ScaleY = 1;

		public bool isDefault()
		{
			// The comparison is exact, so 1.0001 does not count as default.
			return ScaleX == 1 && ScaleY == 1;
		}
		public void setDefault()
		{
			ScaleX = 1;
			ScaleY = 1;
		}
	}
}
