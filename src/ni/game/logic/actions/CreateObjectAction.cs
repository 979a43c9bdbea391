/*
 * Creates a new entity of a configured role next to the entity that runs the action and sets it up
 * from settings read once in loadFromJson. process checks the creator and the inherited
 * conditions, resolves the role and name (optionally through level strings) and calls
 * createAndSetupNewEntity. That method builds the entity through createNewEntity (transform,
 * sequence, camera, colours), sets its layer, and copies dots, flip, camera and name onto it. It
 * then runs finishProcess either at once or, for the "produce" animation, from the callback of a
 * tween that moves the entity out of the creator. finishProcess places the entity at the dot,
 * links it to its creator, stores it in blackboards and fires EntityCreatedEvent.
 */
using App;
using Audio;
using Editor;
using EditorEvents;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic.features;
using ni.game.spots;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni
{
	namespace game
	{
		namespace logic
		{
			namespace actions
			{
				public class CreateObjectAction : ActionBase
				{
					#region CreateObject fields

					/// <summary>
					/// Role handed to the descriptor manager to create the entity; if it is still
					/// empty after level-string resolution, process creates nothing.
					/// </summary>
					private Str myRole;
					/// <summary>
					/// Level-string key; when it resolves to a level string, that string replaces
					/// myRole (see tryGetLevelString).
					/// </summary>
					private Str myCustomRole;
					private Str myCustomObjName;
					private Str myTargetSignature;
					private Str myLabel;
					/// <summary>
					/// Creator's dot used for placement, the layer offset, the produce-tween end
					/// point and the new entity's camera index.
					/// </summary>
					private Str myDot;
					private float myAngle;
					private float myXZAngle;
					private Str mySequence;
					private bool mySuperposePivots;
					private bool isBlending;
					private bool myVisible = true;
					/// <summary>
					/// Hue, saturation, lightness and alpha are kept as converted by
					/// NumericConversions and later applied together as one HSBA vector.
					/// </summary>
					private float myHue;
					private float mySaturation;
					private float myLightness;
					private float myAlpha = 100f;
					private float myRedTint = 1f;
					private float myGreenTint = 1f;
					private float myBlueTint = 1f;
					private float myAlphaTint;
					private float myScaleX = 1f;
					private float myScaleY = 1f;
					private float myXOffset;
					private float myYOffset;
					/// <summary>
					/// -1 keeps the sequence's own FPS; myCamera uses the same -1 sentinel to keep
					/// the current camera.
					/// </summary>
					private int myFPS = -1;
					private int myCamera = -1;
					/// <summary>
					/// Added to the creator's layer unless isTargetLayer is set, in which case
					/// myTargetLayer is applied as an absolute layer.
					/// </summary>
					private int myLayerDelta;
					private bool isTargetLayer;
					private int myTargetLayer;
					/// <summary>
					/// Dot names split from the semicolon-separated copyDots value; it stays null
					/// when copyDots is empty, and null skips both dot copying and absolute
					/// re-placement.
					/// </summary>
					private Str[] myDotsForCopy;
					private bool myPreserveDotPositions;
					private bool myCopyFlip;
					private bool myCopyCamera;
					/// <summary>
					/// Only the value "produce" changes behaviour; null or any other value places
					/// the entity immediately.
					/// </summary>
					private string myAnimation;

					#endregion

					public CreateObjectAction()
					{
					}

					/// <summary>
					/// Sets only the role and the inherited object name; everything else keeps its
					/// field default, such as visible, alpha 100, tints 1, and FPS and camera -1.
					/// </summary>
					public CreateObjectAction(Str role, Str objName)
					{
						myRole = role;
						myObjName = objName;
					}

					/// <summary>
					/// Returns a blank instance; its settings come from its own later loadFromJson
					/// call, not from this object.
					/// </summary>
					public override ActionBase createInstance()
					{
						return new CreateObjectAction();
					}

					public Str getRole()
					{
						return myRole;
					}

					public Str getSequence()
					{
						return mySequence;
					}

					public Str getDot()
					{
						return myDot;
					}

					public bool getCopyFlip()
					{
						return myCopyFlip;
					}

					public override void loadFromJson(JsonSerializer actionJson)
					{
						base.loadFromJson(actionJson);

						//	Role of entity, to be created by this action
						myRole = actionJson.getStr("role", Str.Empty);

						//	If this parameter is set, then 'role' string will be treated as a key in "role"->"Role" map in the Level Strings section
						myCustomRole = actionJson.getStr("customRole");

						//	Same as 'customRole', but for objName
						myCustomObjName = actionJson.getStr("customObjName");

						//	Dot name, where unit will be created
						myDot = actionJson.getStr("dot", Str.Empty);

						//	If String is not empty, the sequence to which the unit will be set on creation
						mySequence = actionJson.getStr("sequence", Str.Empty);

						//	If != -1, override the sequence FPS
						myFPS = actionJson.getInt("fps", -1);

						//	If != -1, override the camera index
						myCamera = actionJson.getInt("camera", -1);

						//	If unit should not be visible, initially
						myVisible = !actionJson.getBool("invisible", false);

						//	Unit's scale
						myScaleX = actionJson.getFloat("scaleX", 1f);
						myScaleY = actionJson.getFloat("scaleY", 1f);

						//	Unit's angle
						myAngle = actionJson.getFloat("angle", 0f);
						myXZAngle = actionJson.getFloat("xzAngle", 0f);

						//	Unit's x/y offsets
						myXOffset = actionJson.getFloat("xOffset", 0f);
						myYOffset = actionJson.getFloat("yOffset", 0f);

						//	Unit's layer delta
						myLayerDelta = actionJson.getInt("layerDelta", 0);
						// The returned flag goes to isTargetLayer and chooses, in adjustLayer,
						// between the absolute myTargetLayer and a layer relative to the creator.
						isTargetLayer = actionJson.getInt("targetLayer", out myTargetLayer, 0);

						//	If animation is "produce", the new entity moves out of the creator
						myAnimation = actionJson.getString("animation", null);

						//	Copies these dots from the current entity to the newly created
						Str copyDots = actionJson.getStr("copyDots");
						if (!Str.isNullOrEmpty(copyDots))
						{
							// For example "a;b" yields two dot names, each synced from the creator
							// to the new entity and, with preserveDotPositions, re-placed at
							// absolute positions.
							myDotsForCopy = copyDots.split(';');
						}

						myPreserveDotPositions = actionJson.getBool("preserveDotPositions", false);
						myCopyFlip = actionJson.getBool("copyFlip", false);

						myCopyCamera = actionJson.getBool("copyCamera", false);

						//	If 'true', then 'mySuperposePivots' of the placeAtDot request will be set to 'true'
						mySuperposePivots = actionJson.getBool("superposePivots", false);

						//	Unpack tints
						myHue = NumericConversions.IntToFloat(actionJson.getInt("hue", 0));
						// Colour values arrive as integers and are converted by
						// NumericConversions; alpha defaults to 100 when the key is absent.
						mySaturation = NumericConversions.HundredthsToFloat(actionJson.getInt("saturation", 0));
						myLightness = NumericConversions.CentsToFloat(actionJson.getInt("lightness", 0));
						myAlpha = NumericConversions.PercentToFloat(actionJson.getInt("alpha", 100));
						// Tints are read directly as floats, defaulting to 1 for red, green and
						// blue and to 0 for alphaTint.
						myRedTint = actionJson.getFloat("redTint", 1f);
						myGreenTint = actionJson.getFloat("greenTint", 1f);
						myBlueTint = actionJson.getFloat("blueTint", 1f);
						myAlphaTint = actionJson.getFloat("alphaTint", 0f);
						isBlending = actionJson.getBool("isBlending", false);

						//	Target entity by signature
						myTargetSignature = actionJson.getStr("targetSignature", null);

						//	Label by which entity can be identified
						myLabel = actionJson.getStr("label", null);
					}

					public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
					{
						base.process(feature, entity, complete);

						// Without a valid creator nothing is created, and complete is still called
						// so the action chain continues.
						if (!EntityUtils.isEntityValid(entity))
						{
							complete();
							return;
						}

						if (checkAllConditions(entity))
						{
							// Level strings replace the configured role and name only when their
							// keys resolve; otherwise the JSON values stay.
							Str finalRole = tryGetLevelString(myCustomRole, myRole);
							Str finalObjName = tryGetLevelString(myCustomObjName, myObjName);

							// An empty role means there is nothing to create, so the action
							// completes without touching blackboards.
							if (Str.isNullOrEmpty(finalRole))
							{
								complete();
								return;
							}

							// complete below runs right after this call, even while a produce
							// tween is still moving the entity; finishProcess then runs later from
							// the tween callback.
							createAndSetupNewEntity(entity, finalRole, finalObjName);
						}
						else
						{
							//	Still, add the new entity, but in this case, null
							addBlackboardValue(entity, null, myBlackboard, false);
						}

						complete();
					}

					public ForwardingEntity createAndSetupNewEntity(ForwardingEntity entity)
					{
						//	Default overload
						return createAndSetupNewEntity(entity, myRole, myObjName);
					}

					/// <summary>
					/// Order matters: the layer is set before placement, and dots are copied before
					/// finishProcess may overwrite their positions with absolute ones.
					/// </summary>
					public ForwardingEntity createAndSetupNewEntity(ForwardingEntity entity, Str role, Str objName)
					{
						//	Create new entity 
						ForwardingEntity newEntity = createNewEntity(false, role);

						//	Depth of the new unit
						adjustLayer(entity, newEntity);

						//	If is any dots, which should be copied to the newly created, we do it now
						if (myDotsForCopy != null)
						{
							for (int i = 0; i < myDotsForCopy.Length; i++)
							{
								DotComponent.SyncDotsByData((Entity)entity, (Entity)newEntity, myDotsForCopy[i]);
							}
						}

						// Creator and new-entity transforms and animators are fetched once here
						// for the flip, camera and produce steps.
						ObjectTransform tdc = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
						ObjectTransform tdcEntity = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
						MeshAnimationComponent spcNew = newEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
						MeshAnimationComponent spcEntity = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

						if (myCopyFlip)
						{
							//	Flip of the creator is copied
							if (tdcEntity.GetScaleX() < 0)
							{
								// Mirrors an axis only when the creator is flipped on it; e.g.
								// creator scaleX -1 and new scaleX 2 gives -2, while a positive
								// creator scale leaves 2.
								tdc.SetScaleX(-tdc.GetScaleX());
							}

							if (tdcEntity.GetScaleY() < 0)
							{
								tdc.SetScaleY(-tdc.GetScaleY());
							}
						}

						if (myCopyCamera)
						{
							// This camera copy overrides any camera set from myCamera in
							// createNewEntity.
							spcNew.Animator().setCameraIndex(spcEntity.Animator().getCameraIndex());
						}

						newEntity.GetComponent<NameComponent>(NameComponent.index).SetNameComponentData(objName);

						// String equality on the animation name; null or other names take the
						// immediate path.
						if (myAnimation == "produce")
						{
							produceAnimation(entity, tdcEntity, newEntity, tdc);
						}
						else
						{
							finishProcess(entity, newEntity);
						}

						return newEntity;
					}

					//	Produce animation moves the new entity out of the creator, showing a trail from the produced object
					private void produceAnimation(ForwardingEntity entity, ObjectTransform tdcOld, ForwardingEntity newEntity, ObjectTransform tdcNew)
					{
						// The tween starts at the creator's position plus its small selector dot,
						// falling back to the big selector dot, and then to the bare position.
						Dot dotFrom = DotComponent.FindDotOnEntity((Entity)entity, SystemStrings.str_smallSelector);

						if (dotFrom == null)
						{
							dotFrom = DotComponent.FindDotOnEntity((Entity)entity, SystemStrings.str_bigSelector);
						}

						Vector3 fromPosition = tdcOld.GetPosition3D();
						Vector3 positionFrom = dotFrom == null ? fromPosition : fromPosition + dotFrom.myPosition;
						// The tween ends at the absolute position of myDot on the creator.
						Vector3 positionTo = DotComponent.GetDotPosition((Entity)entity, myDot);
						ComponentUtils.WithZ(positionFrom, positionTo.z);

						// 0.3 is the travel time, in the same seconds unit that ForceMoveToDot
						// gets by dividing milliseconds by 1000.
						ITweener newEntityTween = TweenFactory.BuildEntityPathTween((Entity)newEntity, positionFrom, positionTo, true, 0.3f, null);

						// If no tween is built the entity is finished at once, so finishProcess
						// runs on both paths.
						if (newEntityTween != null)
						{
							newEntityTween.SetCallback(() => finishProcess(entity, newEntity));
							newEntityTween.Rewind();
							TweenManager.addTween(newEntityTween);
							// The tween is also registered on the creator's TweenController under
							// str_produceTween, in addition to the global TweenManager.
							entity.GetComponent<TweenController>(TweenController.index).AddTween(SystemStrings.str_produceTween, newEntityTween);
						}
						else
						{
							finishProcess(entity, newEntity);
						}

						// A trail is added only when the creator has a ParticlesComponent; the new
						// entity is moved to the start point first so the trail begins there.
						ParticlesComponent particlesComponent = entity.GetComponent<ParticlesComponent>(ParticlesComponent.index);
						if (particlesComponent != null)
						{
							tdcNew.GetBaseObject().transform.localPosition = positionFrom;
							tdcNew.SetPosition(positionFrom);

							ParticlesObject newParticles = ParticlesEffects.trailParticleSystem();
							tdcNew.GetBaseObject().addChild(newParticles, Vector3.zero, false);
							// Particles sit at local z -100 under the new entity's base object.
							newParticles.transform.localPosition = ComponentUtils.WithZ(newParticles.transform.localPosition, -100f);
							particlesComponent.AddParticle(Str.create("test"), newParticles);
							newParticles.play();
						}
					}

					/// <summary>
					/// Sets the new entity's layer, either absolutely or relative to the creator
					/// and myDot.
					/// </summary>
					private void adjustLayer(ForwardingEntity entity, ForwardingEntity newEntity)
					{
						ObjectTransform tdcNew = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);

						if (isTargetLayer)
						{
							tdcNew.SetLayer(myTargetLayer);
						}
						else
						{
							ObjectTransform tdc = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
							Dot dot = DotComponent.FindDotOnEntity((Entity)entity, myDot);

							// Example: creator layer 10, dot z 2 and layerDelta 1 give 13; with no
							// dot, or z 0, the result is 11.
							if (dot != null && dot.myPosition.z != 0)
							{
								tdcNew.SetLayer(tdc.GetLayer() + (int)dot.myPosition.z + myLayerDelta);
							}
							else
							{
								tdcNew.SetLayer(tdc.GetLayer() + myLayerDelta);
							}
						}
					}

					/// <summary>
					/// Last step of creation, run directly or from the produce tween's callback, so
					/// it rechecks the creator, which may have been destroyed during the tween.
					/// </summary>
					private void finishProcess(ForwardingEntity entity, ForwardingEntity newEntity)
					{
						if (!EntityUtils.isEntityValid(entity))
						{
							//	Entity was destroyed, while the created one was creeping
							EntityUtils.destroyGameplayEntity(newEntity, "");
							return;
						}

						//	Locate the produced entity to the new dot
						UnitsManager.placeEntityAtDot(newEntity, myDot, entity, mySuperposePivots, myXOffset, myYOffset, 0f);

						//	Force up parts be updated
						ObjectTransform upPartsComponent = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
						if (upPartsComponent != null)
						{
							ObjectTransform tdcNew = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
							upPartsComponent.GetBaseObject().updateUpPartsPosition(tdcNew.GetLayer(), upPartsComponent.y);
						}

						// Runs after placement because it computes dot offsets from the new
						// entity's placed x and y.
						if (myPreserveDotPositions)
						{
							transferAbsoluteDotPositions(entity, newEntity);
						}

						// The new entity faces along the creator dot's angle, converted from
						// degrees to radians and mapped to one of its animator's cameras; this
						// overrides myCamera and any copied camera.
						Dot dot = DotComponent.FindDotOnEntity((Entity)entity, myDot);

						if (dot != null)
						{
							MeshAnimator animator = newEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
							animator.setCameraIndex(OrientationComponent.ToIndex(dot.myAngle * Mathf.Deg2Rad, animator.getCamerasCount()));
						}

						// Links the new entity back to its creator through its blackboard, then
						// binds it in the descriptor manager under myTargetSignature.
						EntityUtils.setBlackboardValue(newEntity, SystemStrings.str_creator, entity);
						GameContext.gameObjectDescriptorManager.bindEntity(newEntity, myTargetSignature, true);

						// The new entity is written into both inherited blackboard targets, with
						// different flags.
						addBlackboardValue(entity, newEntity, myNewBlackboard, true);
						addBlackboardValue(entity, newEntity, myBlackboard, false);

						if (!Str.isNullOrEmpty(myLabel))
						{
							LabelComponent labelComponent = newEntity.GetComponent<LabelComponent>(LabelComponent.index);
							if (labelComponent != null)
							{
								labelComponent.AddLabel(myLabel);
							}
						}

						// Fired last, once the entity is placed, linked, stored and labelled.
						GameContext.eventRouter.fireEvent(new EntityCreatedEvent(newEntity, entity));
					}

					private void transferAbsoluteDotPositions(ForwardingEntity entity, ForwardingEntity newEntity)
					{
						//	Transfers own dots in the created entity with absolute positions
						if (myDotsForCopy != null)
						{
							DotComponent edDotsNew = newEntity.GetComponent<DotComponent>(DotComponent.index);
							ObjectTransform tdcNew = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);

							for (int i = 0; i < myDotsForCopy.Length; i++)
							{
								// Example: a creator dot at absolute (12, 5) with the new entity
								// at (10, 3) gives the own dot (2, 3), so it stays at the same
								// world point.
								Vector3 absoluteDotPosition = DotComponent.GetDotPosition((Entity)entity, myDotsForCopy[i]);

								float ownDotPositionX = absoluteDotPosition.x - tdcNew.x;
								float ownDotPositionY = absoluteDotPosition.y - tdcNew.y;

								//	Done, set a new position of the dot
								edDotsNew.LookupDotByData(myDotsForCopy[i]).myPosition = new Vector2(ownDotPositionX, ownDotPositionY);
							}
						}
					}

					public ForwardingEntity createNewEntity(bool bind)
					{
						//	Create a unit with a default role
						return createNewEntity(bind, myRole);
					}

					/// <summary>
					/// Applies only per-entity visual settings; layer, placement and name are left
					/// to the callers.
					/// </summary>
					public ForwardingEntity createNewEntity(bool bind, Str role)
					{
						//	Create a new entity with a role
						ForwardingEntity result = GameContext.gameObjectDescriptorManager.createAndBindEntity(role, bind);

						//	Position-related
						ObjectTransform tdc = result.GetComponent<ObjectTransform>(ObjectTransform.index);
						tdc.SetXYAngle(myAngle);
						tdc.SetXZAngle(myXZAngle);
						tdc.SetScale(myScaleX, myScaleY);

						//	Animator-related
						MeshAnimator meshAnimator = result.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();

						// A hidden entity just has its animator deactivated.
						if (!myVisible)
						{
							meshAnimator.setActive(false);
						}

						if (!Str.isNullOrEmpty(mySequence))
						{
							meshAnimator.setSequence(mySequence, SequenceSwitchType.New);
						}

						// With no configured sequence, the FPS override goes to whatever sequence
						// the animator is currently on.
						if (myFPS != -1)
						{
							if (!Str.isNullOrEmpty(mySequence))
							{
								meshAnimator.setSequenceFPS(mySequence, myFPS);
							}
							else
							{
								meshAnimator.setSequenceFPS(meshAnimator.getCurrentSequenceName(false), myFPS);
							}
						}

						if (myCamera != -1)
						{
							meshAnimator.setCameraIndex(myCamera);
						}

						// Colour settings are applied even at their defaults, and updateShader
						// comes after all renderer settings, including blending.
						meshAnimator.rendererHolder.setHSBA(new Vector4(myHue, mySaturation, myLightness, myAlpha));
						meshAnimator.rendererHolder.setRGBT(new Vector4(myRedTint, myGreenTint, myBlueTint, myAlphaTint));

						meshAnimator.rendererHolder.IsBlending = isBlending;
						meshAnimator.rendererHolder.updateShader();

						return result;
					}

					/// <summary>
					/// Looks levelString up as a key in the current level's strings; an empty key
					/// or a failed lookup returns defaultValue.
					/// </summary>
					public Str tryGetLevelString(Str levelString, Str defaultValue)
					{
						if (!Str.isNullOrEmpty(levelString))
						{
							Str newLevelString = LevelObject.getLevelObject().getLevelString(levelString);

							// Compared by reference, so only the shared Str.Empty instance counts
							// as not found.
							if (!ReferenceEquals(newLevelString, Str.Empty))
							{
								return newLevelString;
							}
						}

						return defaultValue;
					}
				}
			}
		}
	}
}

//	CreateObjectAction
