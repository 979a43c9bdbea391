/*
 * Draws a frame around the visible camera area from mesh-animator parts. Proxy instances share one
 * real border per resource name, found in a static map or created on first need, and attach it as
 * their child. The real border holds either a single top strip mirrored into two halves or a 3x3
 * set of corners and edges, with missing pieces made by flipping others, plus optional top and
 * bottom pieces. setSizeAndPosition lays the parts out from camera bounds and runs again on a
 * screen-size event while the border is active. hide parks the real border under a shared holder,
 * and serialization stores only the three resource names.
 */
using System;
using Collections;
using Editor;
using EditorEvents2;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.game.tutorial;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui.borders {

    public class BorderTiled : BaseObject {
        #region statics

        /// <summary>
        /// Built once and registered with GameContext; freeRealBorder moves inactive real borders
        /// under it.
        /// </summary>
        private static BaseObject getHolder() {
            if (myBordersHolder == null) {
                myBordersHolder = createObject<BaseObject>(null, true);
                myBordersHolder.name = "BordersHolder";
                GameContext.addObject(myBordersHolder);
            }
            return myBordersHolder;
        }

        #endregion
        #region parts

        /// <summary>
        /// Slots 0 and 10 are the two halves of a single top strip; 1 to 9 form a grid with 1, 3, 7
        /// and 9 as top-left, top-right, bottom-left and bottom-right; 11 and 12 are the extra top
        /// and bottom pieces. Only the real border fills these arrays.
        /// </summary>
        private readonly MeshAnimator[] myParts = new MeshAnimator[13];
        /// <summary>
        /// Sizes are measured from the frame bounds before any scale is applied, and the layout
        /// treats them as the unscaled size of each part.
        /// </summary>
        private readonly float[] myPartOriginalWidths = new float[13];
        private readonly float[] myPartOriginalHeights = new float[13];
        /// <summary>
        /// The ±1 passed to createPart, kept so that rescaling the top strip keeps its mirroring.
        /// </summary>
        private readonly float[] myPartScaleSignsX = new float[13];
        private readonly float[] myPartScaleSignsY = new float[13];

        #endregion
        #region private fields

        /// <summary>
        /// Keyed by resource name, so all proxies that use the same resource share one real border;
        /// an entry that is no longer alive is replaced in initialize.
        /// </summary>
        private static readonly KeyValueMap<Str, BorderTiled> myBordersMap = new KeyValueMap<Str, BorderTiled>();
        private static BaseObject myBordersHolder;
        private const int partsArraySize = 13;
        /// <summary>
        /// On a proxy this points to the shared border, and setSizeAndPosition delegates to it
        /// while it is set; the object does its own layout only when this is null and isRealBorder
        /// is true.
        /// </summary>
        private BorderTiled _myRealBorder;
        private IListenerHolder myScreenResizeListener;
        private Str myResName;
        private Str myTopUpResName;
        private Str myBottomUpResName;

        private static readonly Str str_part0 = Str.create("part0");
        private static readonly Str str_part1 = Str.create("part1");
        private static readonly Str str_part2 = Str.create("part2");
        private static readonly Str str_part3 = Str.create("part3");
        private static readonly Str str_part4 = Str.create("part4");
        private static readonly Str str_part6 = Str.create("part6");
        private static readonly Str str_part7 = Str.create("part7");
        private static readonly Str str_part8 = Str.create("part8");
        private static readonly Str str_part9 = Str.create("part9");

        /// <summary>
        /// Set to true only on objects created inside initialize; it gates freeRealBorder,
        /// listenScreenSizeEvent and the layout branch.
        /// </summary>
        private bool isRealBorder = false;

        #endregion

        /// <summary>
        /// Uses the names read by _unSerializeImpl, which calls this only after they are loaded.
        /// </summary>
        protected override void onCreated() {
            initialize(myResName, myTopUpResName, myBottomUpResName);
            show();
        }
 
        /// <summary>
        /// Because one real border is shared by several proxies, each enable attaches it under this
        /// proxy again and rebuilds it if the link was lost.
        /// </summary>
        private void OnEnable() {
            updateBorderResources();
        }

        /// <summary>
        /// Does nothing on the real border itself or when no valid resource name is set.
        /// </summary>
        public void updateBorderResources() {
            if(Str.isNullOrEmpty(myResName)) {
                return;
            }
            if(!isRealBorder) {
                if(_myRealBorder == null) {
                    initialize(myResName, myTopUpResName, myBottomUpResName);
                    setSizeAndPosition();
                }

                if(_myRealBorder != null) {
                    addChild(_myRealBorder, default, false);
                }
            }
        }

        /// <summary>
        /// An empty name or a resource missing from AnimatorRegistry leaves myResName empty, which
        /// makes updateBorderResources and setSizeAndPosition return early later. Parts are built
        /// only when a new real border is created; reused borders keep their parts, and the top and
        /// bottom names are stored only in that case.
        /// </summary>
        public void initialize(Str name, Str topUpName = null, Str bottomUpName = null) {
            if(Str.isNullOrEmpty(name)) {
                myResName = Str.Empty;
                return;
            }
            if(!AnimatorRegistry.isObjectExists(name)) {
                myResName = Str.Empty;
                return;
            }
            myResName = name;
            _myRealBorder = myBordersMap.get(name);
            if(_myRealBorder == null || !_myRealBorder.isAlive()) {
                _myRealBorder = createObject<BorderTiled>(null, false);
                _myRealBorder.name = name.String;
                _myRealBorder.isRealBorder = true;
                myBordersMap.set(name, _myRealBorder);

                // When part0 exists, the frame is a single top strip: slot 0 uses it as is and
                // slot 10 uses it flipped horizontally.
                if(AnimatorRegistry.isObjectExists(name, str_part0)) {
                    createPart(0, myResName, str_part0, 1f, 1f);
                    createPart(10, myResName, str_part0, -1f, 1f);
                } else {
                    // Loads whichever of part1 to part9 exist into the slot of the same number,
                    // then the create methods below fill the empty corners and edges by mirroring
                    // other pieces.
                    for(int i = 1; i <= 9; i++) {
                        Str sequenceName = Str.create("part" + i);
                        if(AnimatorRegistry.isObjectExists(name, sequenceName)) {
                            createPart(i, myResName, sequenceName, 1f, 1f);
                        }
                    }
                    
                    createTopLeftPart();
                    createTopCenterPart();
                    createTopRightPart();
                    createCenterLeftPart();
                    createCenterRightPart();
                    createBottomLeftPart();
                    createBottomCenterPart();
                    createBottomRightPart();
                }

                if(!Str.isNullOrEmpty(topUpName) && AnimatorRegistry.isObjectExists(topUpName)) {
                    createPart(11, topUpName, SystemStrings.str_idle0, 1f, 1f);
                    myTopUpResName = topUpName;
                }
                if(!Str.isNullOrEmpty(bottomUpName) && AnimatorRegistry.isObjectExists(bottomUpName)) {
                    createPart(12, bottomUpName, SystemStrings.str_idle0, 1f, 1f);
                    myBottomUpResName = bottomUpName;
                }
            }

            addChild(_myRealBorder, default, false);
        }

        public void show() {
            if(_myRealBorder != null) {
                addChild(_myRealBorder, default, false);
                _myRealBorder.setSizeAndPosition();
                _myRealBorder.setActive(true);
                _myRealBorder.listenScreenSizeEvent(true);
            }
        }

        public void hide() {
            if(_myRealBorder != null) {
                _myRealBorder.freeRealBorder();
            }
        }

        /// <summary>
        /// Writes into the real border's arrays, so it needs _myRealBorder to be set first. If the
        /// registry returns nothing or a non-MeshAnimator, the slot stays null, and the fallback
        /// methods test for that null.
        /// </summary>
        private void createPart(int partIndex, Str resName, Str sequenceName, float scaleX = 1f, float scaleY = 1f) {
            MeshAnimator part = AnimatorRegistry.createFromResource(resName, false, true, false) as MeshAnimator;
            if(part != null) {
                part.setSequence(sequenceName);
                part.name = "part" + partIndex;

                _myRealBorder.myParts[partIndex] = part;

                // Measured before the scale is set below, so a flip by -1 does not affect the
                // stored width or height; Math.Abs keeps them positive.
                Bounds aabb = part.calculateFrameAABB();
                _myRealBorder.myPartOriginalWidths[partIndex] = Math.Abs((aabb.max - aabb.min).x);
                _myRealBorder.myPartOriginalHeights[partIndex] = Math.Abs((aabb.max - aabb.min).y);
                _myRealBorder.addChild(part, default, false);

                part.TransformDataComponent.SetScaleX(scaleX);
                part.TransformDataComponent.SetScaleY(scaleY);
                part.TransformDataComponent.ApplyTransform();

                _myRealBorder.myPartScaleSignsX[partIndex] = scaleX;
                _myRealBorder.myPartScaleSignsY[partIndex] = scaleY;

                part.getEntity().GetComponent<RendererComponent>(RendererComponent.index).rendererHolder = part.rendererHolder;
            }
        }

        /// <summary>
        /// Tries part3 flipped horizontally first and, only if that slot is still empty, part7
        /// flipped vertically; the corner methods below follow the same two-step pattern.
        /// </summary>
        private void createTopLeftPart() {
            if(_myRealBorder.myParts[1] == null) {
                createPart(1, myResName, str_part3, -1f, 1f);
            }
            if(_myRealBorder.myParts[1] == null) {
                createPart(1, myResName, str_part7, 1f, -1f);
            }
        }

        /// <summary>
        /// The top edge comes from the bottom edge, part8, flipped vertically; the side and bottom
        /// edges likewise mirror their opposite.
        /// </summary>
        private void createTopCenterPart() {
            if(_myRealBorder.myParts[2] == null) {
                createPart(2, myResName, str_part8, 1f, -1f);
            }
        }

        private void createTopRightPart() {
            if(_myRealBorder.myParts[3] == null) {
                createPart(3, myResName, str_part1, -1f, 1f);
            }
            if(_myRealBorder.myParts[3] == null) {
                createPart(3, myResName, str_part9, 1f, -1f);
            }
        }

        private void createCenterLeftPart() {
            if(_myRealBorder.myParts[4] == null) {
                createPart(4, myResName, str_part6, -1f, 1f);
            }
        }

        private void createCenterRightPart() {
            if(_myRealBorder.myParts[6] == null) {
                createPart(6, myResName, str_part4, -1f, 1f);
            }
        }

        private void createBottomLeftPart() {
            if(_myRealBorder.myParts[7] == null) {
                createPart(7, myResName, str_part1, 1f, -1f);
            }
            if(_myRealBorder.myParts[7] == null) {
                createPart(7, myResName, str_part9, -1f, 1f);
            }
        }

        private void createBottomCenterPart() {
            if(_myRealBorder.myParts[8] == null) {
                createPart(8, myResName, str_part2, 1f, -1f);
            }
        }

        private void createBottomRightPart() {
            if(_myRealBorder.myParts[9] == null) {
                createPart(9, myResName, str_part7, -1f, 1f);
            }
            if(_myRealBorder.myParts[9] == null) {
                createPart(9, myResName, str_part3, 1f, -1f);
            }
        }

        /// <summary>
        /// Has effect only on the real border: it moves under the holder, loses darkening, is
        /// deactivated and stops following screen-size events and updates.
        /// </summary>
        private void freeRealBorder() {
            if(isRealBorder) {
                getHolder().addChild(this, default, false);
                
                EntityUtils.removeDarken(getEntity());

                setActive(false);
                listenScreenSizeEvent(false);
            }
        }

        /// <summary>
        /// The listener is registered once and reused with listen and unlisten afterwards.
        /// Disabling unregisters updates only when a listener already exists, so disabling a border
        /// that was never shown does nothing.
        /// </summary>
        private void listenScreenSizeEvent(bool isEnabled) {
            if(isRealBorder) {
                if(isEnabled) {
                    if(myScreenResizeListener == null) {
                        myScreenResizeListener = GameContext.eventRouter.registerListener<GameEventOne>(evt => {
                            // Skips the layout while the border or a parent is inactive; show
                            // calls setSizeAndPosition directly when it becomes visible.
                            if(isActiveDeeply()) {
                                setSizeAndPosition();
                            }
                        });
                    } else {
                        myScreenResizeListener.listen();
                    }
                    
                    registerForUpdates();
                } else {
                    if(myScreenResizeListener != null) {
                        myScreenResizeListener.unlisten();
                        unRegisterForUpdates();
                    }
                }
            }
        }

        /// <summary>
        /// A proxy without a resource name returns, a proxy with a real border forwards the call,
        /// and only the real border itself computes positions.
        /// </summary>
        public void setSizeAndPosition() {
            if(!isRealBorder && Str.isNullOrEmpty(myResName)) {
                return;
            }
            if(_myRealBorder != null) {
                _myRealBorder.setSizeAndPosition();
            } else if(isRealBorder) {
                // вычисляем координаты крайних точек углов, которые видны с экрана
                float minX = CameraUtils.getMinX();
                float minY = CameraUtils.getMinY();
                float maxX = CameraUtils.getMaxX();
                float maxY = CameraUtils.getMaxY();

                //top border
                MeshAnimator itemLeft = myParts[0];
                MeshAnimator itemRight = myParts[10];

                if(itemLeft != null && itemRight != null) {

                    // The scale makes each half as wide as maxX; for example maxX 5 and a strip
                    // width of 4 give scaleX 1.25. The stored sign keeps slot 10 mirrored.
                    float topBorderWidth = myPartOriginalWidths[0];
                    // A zero width would make the division infinite, so the strip is left unscaled
                    // in that case.
                    if(topBorderWidth > 0) {
                        float scaleX = maxX / topBorderWidth;


                        Vector3 localScale = itemLeft.transform.localScale;
                        itemLeft.transform.localScale =
                            new Vector3(myPartScaleSignsX[0] * scaleX, localScale.y, localScale.z);
                        itemLeft.transform.localPosition = new Vector3(-maxX / 2, 0, 0);
                        itemLeft.TransformDataComponent.AutoUpdate = false;

                        localScale = itemRight.transform.localScale;
                        itemRight.transform.localScale =
                            new Vector3(myPartScaleSignsX[10] * scaleX, localScale.y, localScale.z);
                        itemRight.transform.localPosition = new Vector3(maxX / 2, 0, 0);
                        itemRight.TransformDataComponent.AutoUpdate = false;
                    }
                } else {
                    //От 1 до 9-го =)
                    MeshAnimator part1 = myParts[1];
                    if (part1 != null) {
                        // Corners are placed so their outer edges touch the camera bounds: the
                        // centre is half the part's size inside minX and maxY.
                        part1.transform.localPosition = new Vector3(minX + myPartOriginalWidths[1] / 2, maxY - myPartOriginalHeights[1] / 2, 0);
                        part1.TransformDataComponent.AutoUpdate = false;
                    }
                    MeshAnimator part2 = myParts[2];
                    if (part2 != null) {
                        part2.transform.localPosition = new Vector3(0, maxY - myPartOriginalHeights[2] / 2, 0);
                        // Twice maxX is treated as the visible width, minus the two corners. For
                        // example maxX 5 with corners 1 wide leaves 8, and a part2 width of 2
                        // gives a scale of 4.
                        float width = CameraUtils.getMaxX() * 2 - myPartOriginalWidths[1] - myPartOriginalWidths[3];
                        fitToWidth(part2, width / myPartOriginalWidths[2]);
                    }
                    MeshAnimator part3 = myParts[3];
                    if (part3 != null) {
                        part3.transform.localPosition = new Vector3(maxX - myPartOriginalWidths[3] / 2, maxY - myPartOriginalHeights[3] / 2, 0);
                        part3.TransformDataComponent.AutoUpdate = false;
                    }
                    MeshAnimator part4 = myParts[4];
                    if (part4 != null) {
                        part4.transform.localPosition = new Vector3(minX + myPartOriginalWidths[4] / 2, 0, 0);
                        // The left edge fills the height between the top-left and bottom-left
                        // corners, using twice maxY as the full height.
                        float height = CameraUtils.getMaxY() * 2 - myPartOriginalHeights[1] - myPartOriginalHeights[7];
                        fitToHeight(part4, height / myPartOriginalHeights[4]);
                    }
                    MeshAnimator part6 = myParts[6];
                    if (part6 != null) {
                        part6.transform.localPosition = new Vector3(maxX - myPartOriginalWidths[6] / 2, 0, 0);
                        float height = CameraUtils.getMaxY() * 2 - myPartOriginalHeights[3] - myPartOriginalHeights[9];
                        fitToHeight(part6, height / myPartOriginalHeights[6]);
                    }
                    MeshAnimator part7 = myParts[7];
                    if (part7 != null) {
                        part7.transform.localPosition = new Vector3(minX + myPartOriginalWidths[7] / 2, minY + myPartOriginalHeights[7] / 2, 0);
                        part7.TransformDataComponent.AutoUpdate = false;
                    }
                    MeshAnimator part8 = myParts[8];
                    if (part8 != null) {
                        part8.transform.localPosition = new Vector3(0, minY + myPartOriginalHeights[8] / 2, 0);
                        float width = CameraUtils.getMaxX() * 2 - myPartOriginalWidths[7] - myPartOriginalWidths[9];
                        fitToWidth(part8, width / myPartOriginalWidths[8]);
                    }
                    MeshAnimator part9 = myParts[9];
                    if (part9 != null) {
                        part9.transform.localPosition = new Vector3(maxX - myPartOriginalWidths[9] / 2, minY + myPartOriginalHeights[9] / 2, 0);
                        part9.TransformDataComponent.AutoUpdate = false;
                    }
                }

                //vertical up border
                MeshAnimator itemUp = myParts[11];
                if (itemUp != null) {
                    // The top and bottom pieces sit at z -0.01, a depth apart from the other
                    // parts, which all use z 0.
                    itemUp.transform.localPosition = new Vector3(0, maxY - myPartOriginalHeights[11] / 2, -0.01f);
                    itemUp.TransformDataComponent.AutoUpdate = false;
                }

                //vertical down border
                MeshAnimator itemDown = myParts[12];
                if (itemDown != null) {
                    itemDown.transform.localPosition = new Vector3(0, minY + myPartOriginalHeights[12] / 2, -0.01f);
                    itemDown.TransformDataComponent.AutoUpdate = false;
                }

                // Child positions are computed in camera units, so the root scale is reset to one
                // to keep them at that size.
                transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Sets the scale both on the Unity transform and on TransformDataComponent and turns off
        /// auto update so the manual values stay. Texture tiling is scaleX divided by its floor,
        /// for example 4.5 / 4 = 1.125. Darkening is applied again in tutorial darken mode, and the
        /// collider is refreshed to the new size.
        /// </summary>
        private void fitToWidth(MeshAnimator meshAnimator, float scaleX) {
            Vector3 localScale = meshAnimator.transform.localScale;
            meshAnimator.transform.localScale = new Vector3(scaleX, localScale.y, localScale.z);
            meshAnimator.TransformDataComponent.SetScaleX(scaleX);
            meshAnimator.TransformDataComponent.AutoUpdate = false;
            meshAnimator.rendererHolder.tiling(scaleX / Mathf.Floor(scaleX), 1);
            if(TutorialManager.isDarkenMode) {
                meshAnimator.setDarken(true, false);
            }

            meshAnimator.updateCollider();
        }

        /// <summary>
        /// The same as fitToWidth but along the y axis, with tiling set on the vertical axis only.
        /// </summary>
        private void fitToHeight(MeshAnimator meshAnimator, float scaleY) {
            Vector3 localScale = meshAnimator.transform.localScale;
            meshAnimator.transform.localScale = new Vector3(localScale.x, scaleY, localScale.z);
            meshAnimator.TransformDataComponent.SetScaleY(scaleY);
            meshAnimator.TransformDataComponent.AutoUpdate = false;
            meshAnimator.rendererHolder.tiling(1, scaleY / Mathf.Floor(scaleY));
            if(TutorialManager.isDarkenMode) {
                meshAnimator.setDarken(true, false);
            }

            meshAnimator.updateCollider();
        }

        /// <summary>
        /// The base call gets false so that onCreated runs here, after the resource names have been
        /// read, instead of inside the base method.
        /// </summary>
        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
            base._unSerializeImpl(serializer, false);

            unSerializeTransformData(serializer);

            myResName = serializer.getStr("resName");
            myTopUpResName = serializer.getStr("topUpResName");
            myBottomUpResName = serializer.getStr("bottomUpResName");

            if(callOnCreate) {
                onCreated();
            }
        }

        /// <summary>
        /// Writes only the transform, the base data and the three resource names; parts are rebuilt
        /// from the names when the object is loaded.
        /// </summary>
        public override void serialize(JsonSerializer serializer) {
            serializeTransformData(serializer);
            base.serialize(serializer);
            serializer.add("resName", myResName);
            serializer.add("topUpResName", myTopUpResName);
            serializer.add("bottomUpResName", myBottomUpResName);
        }
    }
}
