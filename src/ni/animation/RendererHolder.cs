/*
 * Keeps the shader state for one Unity Renderer and shares Material instances among renderers
 * whose state matches. Setters store colour, blend, stencil, outline and hue-range values in a
 * per-holder MaterialInfo, or in own, parent and effect HSBA and RGBT layers. Most setters also
 * push the value down to the object's non-tech sequence parts and to its particles, raising dirty
 * flags. updateShader refreshes flagged children first, merges the layers, settles the shader,
 * then looks up a matching entry in a static cache and creates a Material only on a miss. Each
 * cache entry counts its users, and freeMaterial gives back this holder's use.
 */
using System;
using System.Collections.Generic;
using ni.animation.mesh;
using ni.game;
using ni.game.based;
using ni.utils.material;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;
using ni.utils.math;
using App;
using Audio;
using Collections;
using Editor;

// ReSharper disable MethodOverloadWithOptionalParameter

namespace ni.animation
{
    /// <summary>
    /// Alpha is carried in the w component of the own HSBA value, or in the colour alpha when the
    /// complex tint shader is selected. One holder is built per renderer, together with the
    /// ObjectTransform that links it to its BaseObject; that BaseObject's parts and particles
    /// receive the propagated state.
    /// </summary>
    public class RendererHolder : IAlphable
    {
        /// <summary>
        /// Capacity of the active hue-range arrays, and so the most active hue changes one holder
        /// can carry. The arrays are passed whole to SetVectorArray, so their length is always this
        /// value, while myActiveHueRangeCount tells the shader how many leading entries are live.
        /// </summary>
        private const int HUE_RANGE_COUNT = 14;

        /// <summary>
        /// Full parameter set of one material plus its shared Material. Each holder owns one
        /// instance describing what it wants. The static cache holds separate copies that serve as
        /// both key and value, and a holder's instance points to its copy through _sys_cached.
        /// Equals and GetHashCode make two sets match when the parameters the chosen shader reads
        /// are the same, so matching holders share one Material.
        /// </summary>
        private class MaterialInfo
        {
            //System
            public MaterialInfo _sys_cached;
            /// <summary>
            /// On a cached copy, this is the number of holders whose _sys_cached points at it;
            /// _sysFreeMaterial frees the Material when it falls to zero. It takes no part in
            /// Equals or GetHashCode, so changing it never moves the entry inside the dictionary.
            /// </summary>
            public int _sys_usage_counter;

            //Shader
            public Vector4 myHSBA;
            /// <summary>
            /// Together with myHSBA above, these hold the merged values that updateShader computes,
            /// not the raw setter inputs. Here rgb is already scaled by the tint weight and w holds
            /// one minus that weight.
            /// </summary>
            public Vector4 myRGBT;

            /// <summary>
            /// Number of leading entries in the two arrays below that are live; entries past it are
            /// ignored by copyTo, Equals and the shader.
            /// </summary>
            public int myActiveHueRangeCount;
            /// <summary>
            /// Allocated lazily with HUE_RANGE_COUNT slots by copyTo, setHueChangeList or
            /// addHueChange. Index i in this array and in the colours array belongs to the same hue
            /// change.
            /// </summary>
            public Vector4[] myActiveHueRangeList;
            public Vector4[] myActiveHueRangeColorsList;

            //Common
            public bool myIsBlending;
            public bool myIsTiled;
            public bool myIsRotated;

            /// <summary>
            /// Tile repeat counts that updateShader writes from the object scale while tiling is
            /// on; the shader only receives them when myIsTiled is set.
            /// </summary>
            public float myTilesX = 1;
            public float myTilesY = 1;


            //Complex tint
            public Color myColor;

            //ShaderSelfBlending
            public int mySrcMode = (int)BlendMode.SrcAlpha;
            /// <summary>
            /// These factors reach the shader only while myIsBlending is set; otherwise
            /// setupShaderData writes SrcAlpha and OneMinusSrcAlpha. The defaults here are SrcAlpha
            /// and One.
            /// </summary>
            public int myDstMode = (int)BlendMode.One;

            //UVParticles
            public float _UVX0;
            /// <summary>
            /// With _UVX0, the corners of the UV rectangle passed to the UV particle and tiling
            /// HSBA shaders. Other shaders do not receive them, and Equals compares them only for
            /// those two shaders.
            /// </summary>
            public float _UVY0;
            public float _UVX1;
            public float _UVY1;
            
            
            //GraphicalUI
            public float _Darken=0;
            /// <summary>
            /// _Darken is 0 or 1, and the begin and end times are level-load times set by
            /// _setDarken; all three are sent to the shader. Only _Darken takes part in Equals, not
            /// the times.
            /// </summary>
            public float _DarkenBeginTime=0;
            public float _DarkenEndTime=0;
            /// <summary>
            /// Stencil reference value and compare function; the compare defaults to Always and is
            /// written to the material as a float.
            /// </summary>
            public int _StencilMask=0;
            public int _StencilComp=(int)CompareFunction.Always;
            /// <summary>
            /// FOW and outline flags are sent to the shader as 0 or 1 and always take part in
            /// Equals and GetHashCode.
            /// </summary>
            public bool _USE_FOW = false;
            public bool _DEBUG_FOW = false;
            public bool _Outline = false;

            //Global
            public Shader myShader;
            public Texture myTexture;



            /// <summary>
            /// The shared Material. It is filled by processMaterial or processComplexTintMaterial
            /// on a cache miss, or copied from the cached entry on a hit.
            /// </summary>
            public Material myMaterial;

            /// <summary>
            /// Copies every parameter plus myMaterial into the target, but not the _sys_ fields, so
            /// a cached copy keeps its own counter and a holder keeps its own link. Hue arrays are
            /// created on the target if missing, and only the first myActiveHueRangeCount entries
            /// are copied; target slots past that keep whatever they held.
            /// </summary>
            public void copyTo(MaterialInfo materialInfo)
            {
                materialInfo.myHSBA = myHSBA;
                materialInfo.myRGBT = myRGBT;

                materialInfo.myActiveHueRangeCount = myActiveHueRangeCount;
                if (materialInfo.myActiveHueRangeList == null)
                    materialInfo.myActiveHueRangeList = new Vector4[HUE_RANGE_COUNT];
                if (materialInfo.myActiveHueRangeColorsList == null)
                    materialInfo.myActiveHueRangeColorsList = new Vector4[HUE_RANGE_COUNT];
                // A count above zero means this side's arrays exist, because setHueChangeList and
                // addHueChange allocate them before raising the count.
                for (int i = 0; i < myActiveHueRangeCount; i++)
                {
                    materialInfo.myActiveHueRangeList[i] = myActiveHueRangeList[i];
                    materialInfo.myActiveHueRangeColorsList[i] = myActiveHueRangeColorsList[i];
                }

                materialInfo.myIsBlending = myIsBlending;
                materialInfo.myIsTiled = myIsTiled;
                materialInfo.myIsRotated = myIsRotated;

                materialInfo.myTilesX = myTilesX;
                materialInfo.myTilesY = myTilesY;

                materialInfo.myColor = myColor;

                materialInfo.mySrcMode = mySrcMode;
                materialInfo.myDstMode = myDstMode;

                materialInfo.myShader = myShader;
                materialInfo.myTexture = myTexture;
                
                materialInfo._UVX0 = _UVX0;
                materialInfo._UVY0 = _UVY0;
                materialInfo._UVX1 = _UVX1;
                materialInfo._UVY1 = _UVY1;
                materialInfo._Darken = _Darken;
                materialInfo._DarkenBeginTime = _DarkenBeginTime;
                materialInfo._DarkenEndTime = _DarkenEndTime;
                materialInfo.myMaterial = myMaterial;
                materialInfo._StencilMask = _StencilMask;
                materialInfo._StencilComp = _StencilComp;
                materialInfo._USE_FOW = _USE_FOW;
                materialInfo._DEBUG_FOW = _DEBUG_FOW;
                materialInfo._Outline = _Outline;
            }


            /// <summary>
            /// Texture, stencil, FOW, outline and shader are compared for every shader. For the
            /// complex tint shader only colour is added. For the others, blend factors count only
            /// when blending is on, then HSBA, RGBT, _Darken and the live hue ranges are compared.
            /// The UV rectangle, plus the tile counts for the tiling shader, count only for the
            /// shaders that read them. myMaterial never counts, so a holder's set can find a cached
            /// copy that already owns a Material.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                // Requires the exact same type, and a null argument is never equal.
                // processMaterial relies on this when the lookup misses and it compares the old
                // link against null.
                if (GetType() != obj.GetType()) return false;

                MaterialInfo shaderParameters = (MaterialInfo) obj;

                if (myTexture != shaderParameters.myTexture) return false;
                if (_StencilMask != shaderParameters._StencilMask) return false;
                if (_StencilComp != shaderParameters._StencilComp) return false;
                if (_USE_FOW != shaderParameters._USE_FOW) return false;
                if (_DEBUG_FOW != shaderParameters._DEBUG_FOW) return false;
                if (_Outline != shaderParameters._Outline) return false;

                if (myShader != shaderParameters.myShader) return false;

                // A complex tint material is built only from shader, texture and colour in
                // processComplexTintMaterial, so the remaining fields are not compared for it.
                if (myShader == MaterialUtils.shaderComplexTint)
                {
                    return myColor == shaderParameters.myColor;
                }


                //BLEND
                if (myIsBlending != shaderParameters.myIsBlending)
                    return false;

                // With blending off, setupShaderData writes fixed factors, so the stored factors
                // make no difference and are not compared.
                if (myIsBlending)
                {
                    if (mySrcMode != shaderParameters.mySrcMode || myDstMode != shaderParameters.myDstMode) return false;
                }

                if (myHSBA != shaderParameters.myHSBA || myRGBT != shaderParameters.myRGBT) return false;

                if (_Darken.notEqual(shaderParameters._Darken)) return false;

                // Counts must match before the loop, which then reads only indexes below that
                // count in both arrays.
                if(myActiveHueRangeCount!=shaderParameters.myActiveHueRangeCount) return false;
                for (int i = 0; i < myActiveHueRangeCount; i++)
                {
                    if (myActiveHueRangeList[i] != shaderParameters.myActiveHueRangeList[i])
                        return false;

                    if (myActiveHueRangeColorsList[i] != shaderParameters.myActiveHueRangeColorsList[i])
                        return false;
                }


                // Only the tiling HSBA shader receives tile counts as well as the UV rectangle.
                if (myShader == MaterialUtils.shaderHSBAWithTiling)
                {
                    if (_UVX0.notEqual(shaderParameters._UVX0) || _UVX1.notEqual(shaderParameters._UVX1) ||
                        _UVY0.notEqual(shaderParameters._UVY0) || _UVY1.notEqual(shaderParameters._UVY1)) return false;

                    if (myTilesX.notEqual(shaderParameters.myTilesX) || myTilesY.notEqual(shaderParameters.myTilesY))
                        return false;
                }

                if (myShader == MaterialUtils.shaderUVParticles)
                {
                    if (_UVX0.notEqual(shaderParameters._UVX0) || _UVX1.notEqual(shaderParameters._UVX1) ||
                        _UVY0.notEqual(shaderParameters._UVY0) || _UVY1.notEqual(shaderParameters._UVY1)) return false;
                }

                return true;
            }

            /// <summary>
            /// Hashes only fields that Equals compares for every shader, so equal sets always get
            /// equal hashes. Sets that differ only in colour, HSBA, hue ranges or UVs fall into the
            /// same bucket and are told apart by Equals. unchecked lets the multiplications by 31
            /// wrap even under checked compilation.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    int hash = myTexture == null ? 0 : myTexture.GetHashCode();
                    hash = hash * 31 + (myShader == null ? 0 : myShader.GetHashCode());
                    hash = hash * 31 + _StencilMask;
                    hash = hash * 31 + _StencilComp;
                    hash = hash * 31 + (_USE_FOW ? 1 : 0);
                    hash = hash * 31 + (_DEBUG_FOW ? 1 : 0);
                    hash = hash * 31 + (_Outline ? 1 : 0);
                    return hash;
                }
            }

            /// <summary>
            /// Restores construction defaults and drops the cache link and usage count. The hue
            /// arrays themselves are kept; only the count is zeroed, so their stale slots are
            /// ignored.
            /// </summary>
            public void reset()
            {
                //System
                _sys_cached = null;
                _sys_usage_counter = 0;

                //Parameters
                myHSBA = new Vector4();
                myRGBT = new Vector4();
                myActiveHueRangeCount = 0;
                myIsBlending = false;
                myIsTiled = false;
                myIsRotated = false;

                myTilesX = 1;
                myTilesY = 1;

                myColor = new Color();
                mySrcMode = (int)BlendMode.SrcAlpha;
                myDstMode = (int)BlendMode.One;
                myShader = null;
                myTexture = null;

                _UVX0 = 0;
                _UVY0 = 0;
                _UVX1 = 0;
                _UVY1 = 0;
                _Darken = 0;
                _DarkenBeginTime = 0;
                _DarkenEndTime = 0;
                _StencilMask = 0;
                _StencilComp=(int)CompareFunction.Always;
                myMaterial = null;

                _USE_FOW = false;
                _DEBUG_FOW = false;
                _Outline = false;
            }
        }

        /// <summary>
        /// Neutral HSBA: no hue, saturation or brightness shift and full alpha. calculateHSBA skips
        /// merging any layer equal to this.
        /// </summary>
        public static readonly Vector4 DefaultHSBA = new Vector4(0, 0, 0, 1f);
        /// <summary>
        /// Neutral tint: white with zero weight, which updateShader turns into (0, 0, 0, 1).
        /// calculateRGBT treats an effect layer equal to this as unset.
        /// </summary>
        public static readonly Vector4 DefaultRGBT = new Vector4(1, 1, 1, 0);


        /// <summary>
        /// Static, so materials are shared across every holder. Key and value are the same
        /// MaterialInfo copy, and a holder looks it up by value with its own MaterialInfo. Entries
        /// leave when their counter reaches zero or when clearCache runs.
        /// </summary>
        private static readonly Dictionary<MaterialInfo, MaterialInfo> cachedMaterials =
            new Dictionary<MaterialInfo, MaterialInfo>();

        /// <summary>
        /// Returns a fresh instance already reset, so the blend, tiling and stencil defaults hold.
        /// </summary>
        private static MaterialInfo allocMaterialInfo()
        {
            MaterialInfo materialInfo = new MaterialInfo();
            materialInfo.reset();
            return materialInfo;
        }

        private static void freeMaterialInfo(MaterialInfo mi)
        {
        }



        /// <summary>
        /// Drops every cache entry and clears MaterialUtils' cache. Holders keep their _sys_cached
        /// links and counters, so the next processMaterial finds no entry, releases the old link
        /// and creates a new Material.
        /// </summary>
        public static void clearCache()
        {
            cachedMaterials.Clear();
            MaterialUtils.clearCache();
        }


        /// <summary>
        /// Every hue change given to this holder, active or not; the active subset is mirrored into
        /// the MaterialInfo arrays in list order.
        /// </summary>
        private List<HueChange> myHueChangeList;
        /// <summary>
        /// Name handed to MaterialUtils when a Material is allocated; set by allocMaterial.
        /// </summary>
        private string myMaterialName;
        /// <summary>
        /// Link to the owning BaseObject, used to find its sequence parts and particle component
        /// and to read the object scale for tiling.
        /// </summary>
        private readonly ObjectTransform myTDC;
        private readonly Renderer myRenderer;

        /// <summary>
        /// Three HSBA layers: the own value from setHSBA, the value pushed down by setParentHSBA,
        /// and an effect layer. calculateHSBA merges them in that order.
        /// </summary>
        private Vector4 myHSBA = DefaultHSBA;
        private Vector4 myParentHSBA = DefaultHSBA;
        private Vector4 myEffectHSBA = DefaultHSBA;

        /// <summary>
        /// RGBT layers in the same three roles; calculateRGBT picks one of them rather than
        /// merging.
        /// </summary>
        private Vector4 myRGBT = DefaultRGBT;
        private Vector4 myParentRGBT = DefaultRGBT;
        private Vector4 myEffectRGBT = DefaultRGBT;

        /// <summary>
        /// Object scale that covers exactly one tile; updateShader divides the scale by these
        /// values to get tile counts.
        /// </summary>
        private float myTilingScaleX = 1;
        private float myTilingScaleY = 1;

        private bool myUseAlphaWithCollider;


        /// <summary>
        /// Last state applied by _setDarken, so repeated calls with the same state do nothing.
        /// </summary>
        private bool myIsDarken;

        /// <summary>
        /// Checked by _setDarken and by the parent and effect setters, which return at once,
        /// without propagating, when it yields false. The own-value setters do not check it.
        /// </summary>
        public readonly BoolFunc myNeedProcessDelegate;
        /// <summary>
        /// Set whenever a setter pushed a change to a sequence part's holder; updateShader then
        /// refreshes every part holder and clears it.
        /// </summary>
        public bool myNeedUpdateChildren;

        /// <summary>
        /// Same role for particle holders, cleared by updateShader after refreshing them.
        /// </summary>
        public bool myNeedUpdateParticles;

        /// <summary>
        /// This holder's own parameter set and cache lookup key. It is never itself stored in the
        /// cache; the cache gets a copy.
        /// </summary>
        private readonly MaterialInfo myMaterialInfo = allocMaterialInfo();

        /// <summary>
        /// Stores references only. No material exists until allocMaterial has set a shader and
        /// updateShader has run.
        /// </summary>
        public RendererHolder(Renderer renderer, ObjectTransform tdc, BoolFunc needProcessDelegate)
        {
            myRenderer = renderer;
            myTDC = tdc;
            myNeedProcessDelegate = needProcessDelegate;
        }

        /// <summary>
        /// Null until an updateShader call reaches processMaterial or processComplexTintMaterial;
        /// with other shaders it stays unset.
        /// </summary>
        public Material Material
        {
            get { return myMaterialInfo.myMaterial; }
        }

        public bool IsDarken
        {
            get { return myIsDarken; }
        }
        
        public bool useAlphaWithCollider
        {
            get { return myUseAlphaWithCollider; }
            set { myUseAlphaWithCollider = value; }
        }


        /// <summary>
        /// Like the other propagating setters here, stores the value and repeats the assignment on
        /// each non-tech sequence part's holder and each particle holder. Because every child's
        /// setter does the same, the value reaches the whole tree. Nothing changes on screen until
        /// updateShader runs.
        /// </summary>
        public bool IsBlending
        {
            get { return myMaterialInfo.myIsBlending; }
            set
            {
                myMaterialInfo.myIsBlending = value;

                List<SequencePart> parts = myTDC.GetBaseObject().getParts();
                foreach (SequencePart part in parts)
                {
                    BaseObject partEntity = part.mySequencePart;
                    RendererHolder rendererHolder = partEntity.rendererHolder;
                    if (rendererHolder != null)
                    {
                        // Tech part types are skipped here, although updateShader still refreshes
                        // their holders when the flag is set.
                        if (!BaseObject.isTechPartType(partEntity.PartType))
                        {
                            rendererHolder.IsBlending = value;
                            myNeedUpdateChildren = true;
                        }
                    }
                }

                // Particle holders are not filtered by part type.
                ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
                if (particleC != null)
                {
                    ActionList<ParticlesObject> particles = particleC.GetParticles();
                    for (int i = 0; i < particles.size(); i++)
                    {
                        ParticlesObject particle = particles.get(i);
                        RendererHolder rendererHolder = particle.rendererHolder;
                        if (rendererHolder != null)
                        {
                            rendererHolder.IsBlending = value;
                            myNeedUpdateParticles = true;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Propagated through parts and particles the same way as IsBlending.
        /// </summary>
        public int StencilMask
        {
            get { return myMaterialInfo._StencilMask; }
            set
            {
                myMaterialInfo._StencilMask = value; 
                
                List<SequencePart> parts = myTDC.GetBaseObject().getParts();
                foreach (SequencePart part in parts)
                {
                    BaseObject partEntity = part.mySequencePart;
                    RendererHolder rendererHolder = partEntity.rendererHolder;
                    if (rendererHolder != null)
                    {
                        if (!BaseObject.isTechPartType(partEntity.PartType))
                        {
                            rendererHolder.StencilMask = value;
                            myNeedUpdateChildren = true;
                        }
                    }
                }

                ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
                if (particleC != null)
                {
                    ActionList<ParticlesObject> particles = particleC.GetParticles();
                    for (int i = 0; i < particles.size(); i++)
                    {
                        ParticlesObject particle = particles.get(i);
                        RendererHolder rendererHolder = particle.rendererHolder;
                        if (rendererHolder != null)
                        {
                            rendererHolder.StencilMask = value;
                            myNeedUpdateParticles = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Compare function for the stencil test, propagated like StencilMask.
        /// </summary>
        public int StencilComp
        {
            get { return myMaterialInfo._StencilComp; }
            set
            {
                myMaterialInfo._StencilComp = value; 
                
                List<SequencePart> parts = myTDC.GetBaseObject().getParts();
                foreach (SequencePart part in parts)
                {
                    BaseObject partEntity = part.mySequencePart;
                    RendererHolder rendererHolder = partEntity.rendererHolder;
                    if (rendererHolder != null)
                    {
                        if (!BaseObject.isTechPartType(partEntity.PartType))
                        {
                            rendererHolder.StencilComp = value;
                            myNeedUpdateChildren = true;
                        }
                    }
                }

                ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
                if (particleC != null)
                {
                    ActionList<ParticlesObject> particles = particleC.GetParticles();
                    for (int i = 0; i < particles.size(); i++)
                    {
                        ParticlesObject particle = particles.get(i);
                        RendererHolder rendererHolder = particle.rendererHolder;
                        if (rendererHolder != null)
                        {
                            rendererHolder.StencilComp = value;
                            myNeedUpdateParticles = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the stencil and outline setters, the FOW flags stay on this holder only.
        /// </summary>
        public bool useFOW
        {
            get { return myMaterialInfo._USE_FOW; }
            set
            {
                myMaterialInfo._USE_FOW = value;
            }
        }
        
        public bool debugFOW
        {
            get { return myMaterialInfo._DEBUG_FOW; }
            set
            {
                myMaterialInfo._DEBUG_FOW = value;
            }
        }
        /// <summary>
        /// Outline flag, propagated through parts and particles like IsBlending.
        /// </summary>
        public bool isOutline
        {
            get { return myMaterialInfo._Outline; }
            set
            {
                myMaterialInfo._Outline = value;
                
                List<SequencePart> parts = myTDC.GetBaseObject().getParts();
                foreach (SequencePart part in parts)
                {
                    BaseObject partEntity = part.mySequencePart;
                    RendererHolder rendererHolder = partEntity.rendererHolder;
                    if (rendererHolder != null)
                    {
                        if (!BaseObject.isTechPartType(partEntity.PartType))
                        {
                            rendererHolder.isOutline = value;
                            myNeedUpdateChildren = true;
                        }
                    }
                }

                ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
                if (particleC != null)
                {
                    ActionList<ParticlesObject> particles = particleC.GetParticles();
                    for (int i = 0; i < particles.size(); i++)
                    {
                        ParticlesObject particle = particles.get(i);
                        RendererHolder rendererHolder = particle.rendererHolder;
                        if (rendererHolder != null)
                        {
                            rendererHolder.isOutline = value;
                            myNeedUpdateParticles = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Alpha channel blending mode
        /// </summary>
        public int SrcMode
        {
            // Only reaches the shader while IsBlending is true; propagated like IsBlending.
            get { return myMaterialInfo.mySrcMode; }
            set
            {
                myMaterialInfo.mySrcMode = value;

                List<SequencePart> parts = myTDC.GetBaseObject().getParts();
                foreach (SequencePart part in parts)
                {
                    BaseObject partEntity = part.mySequencePart;
                    RendererHolder rendererHolder = partEntity.rendererHolder;
                    if (rendererHolder != null)
                    {
                        if (!BaseObject.isTechPartType(partEntity.PartType))
                        {
                            rendererHolder.SrcMode = value;
                            myNeedUpdateChildren = true;
                        }
                    }
                }

                ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
                if (particleC != null)
                {
                    ActionList<ParticlesObject> particles = particleC.GetParticles();
                    for (int i = 0; i < particles.size(); i++)
                    {
                        ParticlesObject particle = particles.get(i);
                        RendererHolder rendererHolder = particle.rendererHolder;
                        if (rendererHolder != null)
                        {
                            rendererHolder.SrcMode = value;
                            myNeedUpdateParticles = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Alpha channel blending mode
        /// </summary>
        public int DstMode
        {
            // Destination factor, paired with SrcMode under the same rule.
            get { return myMaterialInfo.myDstMode; }
            set
            {
                myMaterialInfo.myDstMode = value;

                List<SequencePart> parts = myTDC.GetBaseObject().getParts();
                foreach (SequencePart part in parts)
                {
                    BaseObject partEntity = part.mySequencePart;
                    RendererHolder rendererHolder = partEntity.rendererHolder;
                    if (rendererHolder != null)
                    {
                        if (!BaseObject.isTechPartType(partEntity.PartType))
                        {
                            rendererHolder.DstMode = value;
                            myNeedUpdateChildren = true;
                        }
                    }
                }

                ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
                if (particleC != null)
                {
                    ActionList<ParticlesObject> particles = particleC.GetParticles();
                    for (int i = 0; i < particles.size(); i++)
                    {
                        ParticlesObject particle = particles.get(i);
                        RendererHolder rendererHolder = particle.rendererHolder;
                        if (rendererHolder != null)
                        {
                            rendererHolder.DstMode = value;
                            myNeedUpdateParticles = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Only read by updateShader, to swap the X and Y tile counts; not propagated.
        /// </summary>
        public bool IsRotated
        {
            get { return myMaterialInfo.myIsRotated; }
            set { myMaterialInfo.myIsRotated = value; }
        }

        /// <summary>
        /// Under the complex tint shader alpha lives in the colour, which is not propagated.
        /// Otherwise it replaces w of the own HSBA, and setHSBA propagates it. Example: own HSBA
        /// (0.1, 0, 0, 1) with value 0.5 becomes (0.1, 0, 0, 0.5).
        /// </summary>
        public void setAlpha(float value)
        {
            if (myMaterialInfo.myShader == MaterialUtils.shaderComplexTint)
            {
                Color color = getColor();
                color.a = value;
                setColor(color);
            }
            else
            {
                Vector4 newColor = getHSBA();
                setHSBA(new Vector4(newColor.x, newColor.y, newColor.z, value));
            }
        }

        /// <summary>
        /// Reads the own HSBA w for every shader, without the parent or effect layers.
        /// </summary>
        public float getAlpha()
        {
            return getHSBA().w;
        }

        public Vector4 getHSBA()
        {
            return myHSBA;
        }

        /// <summary>
        /// Stores the darken state in the MaterialInfo, which sends a start and end time to the
        /// shader: one second apart normally, 0.01 seconds in forced mode. Example: a normal call
        /// at 12.0 s sets begin 12.0 and end 13.0. Turning darken off zeroes all three values. Not
        /// propagated, and applied at the next updateShader.
        /// </summary>
        public void _setDarken(bool darken, bool forcedMode = false)
        {
            if (!myNeedProcessDelegate())
                return;
            
            if (darken != myIsDarken)
            {
                myIsDarken = darken;

                if (darken)
                {
                    myMaterialInfo._Darken = 1;
                    myMaterialInfo._DarkenBeginTime = Time.timeSinceLevelLoad;
                    myMaterialInfo._DarkenEndTime = Time.timeSinceLevelLoad + (forcedMode ? 0.01f : 1f);
                }
                else
                {
                    myMaterialInfo._Darken = 0;
                    myMaterialInfo._DarkenBeginTime = 0;
                    myMaterialInfo._DarkenEndTime = 0;
                }
            }
        }

        /// <summary>
        /// Do not use!!
        /// </summary>
        /// <param name="hsba"></param>
        public void setHSBA(Vector4 hsba)
        {
            // Stores the own HSBA without checking the gate. Sequence parts receive it as their
            // parent layer, while particle holders receive it as their own value, so each particle
            // then passes it to its own parts as their parent layer.
            myHSBA = hsba;

            List<SequencePart> parts = myTDC.GetBaseObject().getParts();
            foreach (SequencePart part in parts)
            {
                BaseObject partEntity = part.mySequencePart;
                RendererHolder rendererHolder = partEntity.rendererHolder;
                if (rendererHolder != null)
                {
                    if (!BaseObject.isTechPartType(partEntity.PartType))
                    {
                        rendererHolder.setParentHSBA(hsba);
                        myNeedUpdateChildren = true;
                    }
                }
            }

            ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
            if (particleC != null)
            {
                ActionList<ParticlesObject> particles = particleC.GetParticles();
                for (int i = 0; i < particles.size(); i++)
                {
                    ParticlesObject particle = particles.get(i);
                    RendererHolder rendererHolder = particle.rendererHolder;
                    if (rendererHolder != null)
                    {
                        rendererHolder.setHSBA(hsba);
                        myNeedUpdateParticles = true;
                    }
                }
            }
        }


        // recursively before draw
        public void setParentHSBA(Vector4 hsba)
        {
            // Overwrites the parent layer and forwards the received value unchanged, not a merge
            // with this holder's own HSBA, so parts further down get the same parent layer as this
            // one.
            if (!myNeedProcessDelegate())
                return;

            myParentHSBA = hsba;

            List<SequencePart> parts = myTDC.GetBaseObject().getParts();
            foreach (SequencePart part in parts)
            {
                BaseObject partEntity = part.mySequencePart;
                RendererHolder rendererHolder = partEntity.rendererHolder;
                if (rendererHolder != null)
                {
                    if (!BaseObject.isTechPartType(partEntity.PartType))
                    {
                        rendererHolder.setParentHSBA(hsba);
                        myNeedUpdateChildren = true;
                    }
                }
            }

            ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
            if (particleC != null)
            {
                ActionList<ParticlesObject> particles = particleC.GetParticles();
                for (int i = 0; i < particles.size(); i++)
                {
                    ParticlesObject particle = particles.get(i);
                    RendererHolder rendererHolder = particle.rendererHolder;
                    if (rendererHolder != null)
                    {
                        rendererHolder.setParentHSBA(hsba);
                        myNeedUpdateParticles = true;
                    }
                }
            }
        }

        // recursively before draw
        public void setEffectHSBA(Vector4 hsba)
        {
            // Effect layer, forwarded unchanged to every non-tech part and particle holder below
            // and merged last by calculateHSBA.
            if (!myNeedProcessDelegate())
                return;

            myEffectHSBA = hsba;

            List<SequencePart> parts = myTDC.GetBaseObject().getParts();
            foreach (SequencePart part in parts)
            {
                BaseObject partEntity = part.mySequencePart;
                RendererHolder rendererHolder = partEntity.rendererHolder;
                if (rendererHolder != null)
                {
                    if (!BaseObject.isTechPartType(partEntity.PartType))
                    {
                        rendererHolder.setEffectHSBA(hsba);
                        myNeedUpdateChildren = true;
                    }
                }
            }

            ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
            if (particleC != null)
            {
                ActionList<ParticlesObject> particles = particleC.GetParticles();
                for (int i = 0; i < particles.size(); i++)
                {
                    ParticlesObject particle = particles.get(i);
                    RendererHolder rendererHolder = particle.rendererHolder;
                    if (rendererHolder != null)
                    {
                        rendererHolder.setEffectHSBA(hsba);
                        myNeedUpdateParticles = true;
                    }
                }
            }
        }

        public Vector4 getRGBT()
        {
            return myRGBT;
        }

        /// <summary>
        /// Stores the own tint and pushes it as the parent tint to parts and particles alike,
        /// unlike setHSBA, which sets the particles' own value.
        /// </summary>
        public void setRGBT(Vector4 rgbt)
        {
            myRGBT = rgbt;

            List<SequencePart> parts = myTDC.GetBaseObject().getParts();
            foreach (SequencePart part in parts)
            {
                BaseObject partEntity = part.mySequencePart;
                RendererHolder rendererHolder = partEntity.rendererHolder;
                if (rendererHolder != null)
                {
                    if (!BaseObject.isTechPartType(partEntity.PartType))
                    {
                        rendererHolder.setParentRGBT(rgbt);
                        myNeedUpdateChildren = true;
                    }
                }
            }

            ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
            if (particleC != null)
            {
                ActionList<ParticlesObject> particles = particleC.GetParticles();
                for (int i = 0; i < particles.size(); i++)
                {
                    ParticlesObject particle = particles.get(i);
                    RendererHolder rendererHolder = particle.rendererHolder;
                    if (rendererHolder != null)
                    {
                        rendererHolder.setParentRGBT(rgbt);
                        myNeedUpdateParticles = true;
                    }
                }
            }
        }

        public List<HueChange> getHueChangeList()
        {
            return myHueChangeList;
        }

        /// <summary>
        /// Replaces the list and rebuilds the live arrays from its active entries in order, then
        /// hands the same list instance to every non-tech part and particle holder. With a null
        /// list the arrays are still allocated but the active count keeps its previous value. More
        /// than HUE_RANGE_COUNT active entries throws IndexOutOfRangeException.
        /// </summary>
        public void setHueChangeList(List<HueChange> hueChangesList)
        {
            //Set Hue
            myHueChangeList = hueChangesList;
            if (myMaterialInfo.myActiveHueRangeList == null)
                myMaterialInfo.myActiveHueRangeList = new Vector4[HUE_RANGE_COUNT];
            if (myMaterialInfo.myActiveHueRangeColorsList == null)
                myMaterialInfo.myActiveHueRangeColorsList = new Vector4[HUE_RANGE_COUNT];
            //Set Hue Range
            if (myHueChangeList != null)
            {
                int activeCount = 0;
                for (int i = 0; i < myHueChangeList.Count; i++)
                {
                    if (myHueChangeList[i].myIsActive)
                    {
                        myMaterialInfo.myActiveHueRangeList[activeCount] = myHueChangeList[i].myHueRange;
                        myMaterialInfo.myActiveHueRangeColorsList[activeCount] = myHueChangeList[i].myHueRangeColors;
                        activeCount++;
                    }
                }

                myMaterialInfo.myActiveHueRangeCount = activeCount;
            }

            List<SequencePart> parts = myTDC.GetBaseObject().getParts();
            for (int i = 0; i < parts.Count; i++)
            {
                BaseObject partEntity = parts[i].mySequencePart;
                RendererHolder rendererHolder = partEntity.rendererHolder;
                if (rendererHolder != null)
                {
                    if (!BaseObject.isTechPartType(partEntity.PartType))
                    {
                        rendererHolder.setHueChangeList(hueChangesList);
                        myNeedUpdateChildren = true;
                    }
                }
            }

            ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
            if (particleC != null)
            {
                ActionList<ParticlesObject> particles = particleC.GetParticles();
                for (int i = 0; i < particles.size(); i++)
                {
                    ParticlesObject particle = particles.get(i);
                    RendererHolder rendererHolder = particle.rendererHolder;
                    if (rendererHolder != null)
                    {
                        rendererHolder.setHueChangeList(hueChangesList);
                        myNeedUpdateParticles = true;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the values in a new HueChange and takes the path below.
        /// </summary>
        public void addHueChange(Vector4 hueRange, Vector4 hueRangeColors, bool isActive = true)
        {
            addHueChange(new HueChange(hueRange, hueRangeColors, isActive));
        }
        
        /// <summary>
        /// Appends to the list, creating it on first use. An active change is also written into the
        /// next free array slot, so with 14 active entries already present the next active one
        /// throws IndexOutOfRangeException. Inactive changes are kept in the list only. The same
        /// HueChange is then added on every non-tech part and particle holder.
        /// </summary>
        public void addHueChange(HueChange hueChange)
        {
            //Add Hue
            if (myHueChangeList == null)
                myHueChangeList = new List<HueChange>();
            myHueChangeList.Add(hueChange);


            //Set Hue Range
            if (hueChange.myIsActive)
            {
                if (myMaterialInfo.myActiveHueRangeList == null)
                    myMaterialInfo.myActiveHueRangeList = new Vector4[HUE_RANGE_COUNT];
                if (myMaterialInfo.myActiveHueRangeColorsList == null)
                    myMaterialInfo.myActiveHueRangeColorsList = new Vector4[HUE_RANGE_COUNT];
                myMaterialInfo.myActiveHueRangeList[myMaterialInfo.myActiveHueRangeCount] = hueChange.myHueRange;
                myMaterialInfo.myActiveHueRangeColorsList[myMaterialInfo.myActiveHueRangeCount] = hueChange.myHueRangeColors;
                myMaterialInfo.myActiveHueRangeCount++;
            }

            List<SequencePart> parts = myTDC.GetBaseObject().getParts();
            for (int i = 0; i < parts.Count; i++)
            {
                BaseObject partEntity = parts[i].mySequencePart;
                RendererHolder rendererHolder = partEntity.rendererHolder;
                if (rendererHolder != null)
                {
                    if (!BaseObject.isTechPartType(partEntity.PartType))
                    {
                        rendererHolder.addHueChange(hueChange);
                        myNeedUpdateChildren = true;
                    }
                }
            }

            ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
            if (particleC != null)
            {
                ActionList<ParticlesObject> particles = particleC.GetParticles();
                for (int i = 0; i < particles.size(); i++)
                {
                    ParticlesObject particle = particles.get(i);
                    RendererHolder rendererHolder = particle.rendererHolder;
                    if (rendererHolder != null)
                    {
                        rendererHolder.addHueChange(hueChange);
                        myNeedUpdateParticles = true;
                    }
                }
            }
        }

        // recursively before draw
        public void setParentRGBT(Vector4 rgbt)
        {
            // Overwrites the parent tint and forwards the received value unchanged; returns early
            // when the gate is closed.
            if (!myNeedProcessDelegate())
                return;

            myParentRGBT = rgbt;

            List<SequencePart> parts = myTDC.GetBaseObject().getParts();
            foreach (SequencePart part in parts)
            {
                BaseObject partEntity = part.mySequencePart;
                RendererHolder rendererHolder = partEntity.rendererHolder;
                if (rendererHolder != null)
                {
                    if (!BaseObject.isTechPartType(partEntity.PartType))
                    {
                        rendererHolder.setParentRGBT(rgbt);
                        myNeedUpdateChildren = true;
                    }
                }
            }

            ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
            if (particleC != null)
            {
                ActionList<ParticlesObject> particles = particleC.GetParticles();
                for (int i = 0; i < particles.size(); i++)
                {
                    ParticlesObject particle = particles.get(i);
                    RendererHolder rendererHolder = particle.rendererHolder;
                    if (rendererHolder != null)
                    {
                        rendererHolder.setParentRGBT(rgbt);
                        myNeedUpdateParticles = true;
                    }
                }
            }
        }

        // recursively before draw
        public void setEffectRGBT(Vector4 rgbt)
        {
            // Effect tint, forwarded unchanged; while it differs from DefaultRGBT it overrides
            // both other tint layers in calculateRGBT.
            if (!myNeedProcessDelegate())
                return;

            myEffectRGBT = rgbt;

            List<SequencePart> parts = myTDC.GetBaseObject().getParts();
            foreach (SequencePart part in parts)
            {
                BaseObject partEntity = part.mySequencePart;
                RendererHolder rendererHolder = partEntity.rendererHolder;
                if (rendererHolder != null)
                {
                    if (!BaseObject.isTechPartType(partEntity.PartType))
                    {
                        rendererHolder.setEffectRGBT(rgbt);
                        myNeedUpdateChildren = true;
                    }
                }
            }

            ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
            if (particleC != null)
            {
                ActionList<ParticlesObject> particles = particleC.GetParticles();
                for (int i = 0; i < particles.size(); i++)
                {
                    ParticlesObject particle = particles.get(i);
                    RendererHolder rendererHolder = particle.rendererHolder;
                    if (rendererHolder != null)
                    {
                        rendererHolder.setEffectRGBT(rgbt);
                        myNeedUpdateParticles = true;
                    }
                }
            }
        }

        /// <summary>
        /// Raw effect layer as stored, not the value sent to the shader.
        /// </summary>
        public Vector4 getEffectRGBT()
        {
            return myEffectRGBT;
        }

        public Vector4 getEffectHSBA()
        {
            return myEffectHSBA;
        }

        public bool isTiled()
        {
            return myMaterialInfo.myIsTiled;
        }

        //Common method
        private static Vector4 mergeHSBA(Vector4 hsba, Vector4 effect)
        {
            //Hue
            float hue = hsba.x + effect.x;
            //Saturation
            float saturation;
            // Saturation: two shifts in the same direction keep the stronger one instead of
            // adding, and opposite or zero shifts are summed. Hue always adds and alpha
            // multiplies. Example: hsba (0.1, 0.3, -0.2, 0.5) with effect (0.2, 0.5, 0.4, 0.8)
            // gives (0.3, 0.5, 0.2, 0.4).
            if (hsba.y < 0 && effect.y < 0)
                saturation = hsba.y < effect.y ? hsba.y : effect.y;
            else if (hsba.y > 0 && effect.y > 0)
                saturation = hsba.y > effect.y ? hsba.y : effect.y;
            else
                saturation = hsba.y + effect.y;

            //Brightness
            float brightness;
            // Same rule for brightness; for example -0.3 and -0.1 give -0.3, while -0.3 and 0.1
            // give -0.2.
            if (hsba.z < 0 && effect.z < 0)
                brightness = hsba.z < effect.z ? hsba.z : effect.z;
            else if (hsba.z > 0 && effect.z > 0)
                brightness = hsba.z > effect.z ? hsba.z : effect.z;
            else
                brightness = hsba.z + effect.z;

            // Alpha multiplies, so a layer at 0.5 over a value at 0.5 gives 0.25.
            return new Vector4(hue, saturation, brightness, hsba.w * effect.w);
        }

        /// <summary>
        /// Merges the own value with the parent layer, then with the effect layer. A layer equal to
        /// DefaultHSBA is skipped. Merging it would change nothing anyway, since its zero shifts
        /// fall into the summing branch and its alpha is 1.
        /// </summary>
        private Vector4 calculateHSBA()
        {
            Vector4 result = myHSBA;
            if (myParentHSBA != DefaultHSBA)
            {
                result = mergeHSBA(myHSBA, myParentHSBA);
            }

            if (myEffectHSBA != DefaultHSBA)
            {
                return mergeHSBA(result, myEffectHSBA);
            }

            return result;
        }

        /// <summary>
        /// Picks one tint by priority rather than blending them: a non-default effect tint, else a
        /// parent tint whose weight exceeds NIMathUtils.Epsilon, else the own tint. Example: own
        /// (1, 0, 0, 0.5), parent (0, 0, 1, 0.3) and a default effect give the parent tint.
        /// </summary>
        private Vector4 calculateRGBT()
        {
            if (myEffectRGBT != DefaultRGBT)
            {
                return myEffectRGBT;
            }

            if (myParentRGBT.w > NIMathUtils.Epsilon)
            {
                return myParentRGBT;
            }

            return myRGBT;
        }
        
        
        /// <summary>
        /// Copies the blend flag, blend factors and own HSBA and RGBT from another holder, writing
        /// the fields directly so nothing is propagated to parts, then rebuilds the material.
        /// Parent and effect layers, hue ranges, stencil and texture keep this holder's values.
        /// </summary>
        public void copyShaderParameters(RendererHolder anotherRendererHolder)
        {
            myMaterialInfo.myIsBlending = anotherRendererHolder.IsBlending;
            myMaterialInfo.mySrcMode = anotherRendererHolder.SrcMode;
            myMaterialInfo.myDstMode = anotherRendererHolder.DstMode;
           
            myHSBA = anotherRendererHolder.getHSBA();
            myRGBT = anotherRendererHolder.getRGBT();
            updateShader();
        }

        /// <summary>
        /// Follows the same cache steps as processMaterial, but on a miss the new Material gets
        /// only shader, texture and colour; that is why Equals compares only those for this shader.
        /// </summary>
        private void processComplexTintMaterial()
        {
            MaterialInfo cachedShaderParameters = null;

            // Value lookup with this holder's parameters; a miss leaves cachedShaderParameters
            // null.
            cachedMaterials.TryGetValue(myMaterialInfo, out cachedShaderParameters);

            MaterialInfo oldCache = myMaterialInfo._sys_cached;

            if (oldCache != null)
            {
                // if the same shader parameters leave
                if (oldCache.Equals(cachedShaderParameters))
                    return;


                // free old shader parameters
                _sysFreeMaterial(oldCache);
            }

            // create new shader parameters or increment usage count
            if (cachedShaderParameters == null)
            {
                cachedShaderParameters = allocMaterialInfo();

                Material material = MaterialUtils.allocMaterialComplexTint(myMaterialName);
                material.shader = MaterialUtils.shaderComplexTint;
                material.SetTexture(MaterialUtils._MainTex, myMaterialInfo.myTexture);
                material.SetColor(MaterialUtils._Color, myMaterialInfo.myColor);
                
                myMaterialInfo.myMaterial = material;

                // The copy is taken after myMaterial is set, so the new cache entry carries the
                // new Material.
                myMaterialInfo.copyTo(cachedShaderParameters);
                cachedMaterials[cachedShaderParameters] = cachedShaderParameters;
            }
            else
            {
                cachedShaderParameters.copyTo(myMaterialInfo);
            }

            cachedShaderParameters._sys_usage_counter++;
            myMaterialInfo._sys_cached = cachedShaderParameters;

            // Assigned as sharedMaterial, so every renderer on the same entry draws with the same
            // Material object.
            myRenderer.sharedMaterial = myMaterialInfo.myMaterial;
        }

        /// <summary>
        /// Writes every MaterialInfo value that the HSBA shader family reads onto a new Material.
        /// It runs once per cache miss, so a later parameter change produces a new cache entry
        /// rather than editing this Material.
        /// </summary>
        private void setupShaderData(Material m)
        {
            m.shader = myMaterialInfo.myShader;

            if (myMaterialInfo.myIsTiled)
            {
                m.SetFloat(MaterialUtils._TilesX, myMaterialInfo.myTilesX);
                m.SetFloat(MaterialUtils._TilesY, myMaterialInfo.myTilesY);
            }

            // Only these two shaders receive the UV rectangle, matching what Equals compares for
            // them.
            if (myMaterialInfo.myShader == MaterialUtils.shaderUVParticles ||
                myMaterialInfo.myShader == MaterialUtils.shaderHSBAWithTiling)
            {
                m.SetFloat(MaterialUtils._UVX0, myMaterialInfo._UVX0);
                m.SetFloat(MaterialUtils._UVY0, myMaterialInfo._UVY0);
                m.SetFloat(MaterialUtils._UVX1, myMaterialInfo._UVX1);
                m.SetFloat(MaterialUtils._UVY1, myMaterialInfo._UVY1);
            }
            
            m.SetFloat(MaterialUtils._Darken, myMaterialInfo._Darken);
            m.SetFloat(MaterialUtils._DarkenBeginTime, myMaterialInfo._DarkenBeginTime);
            m.SetFloat(MaterialUtils._DarkenEndTime, myMaterialInfo._DarkenEndTime);
            

            m.SetVector(MaterialUtils._HSLAAdjust, myMaterialInfo.myHSBA);
            m.SetVector(MaterialUtils._Tint, myMaterialInfo.myRGBT);



            // With no live hue ranges only a length of 0 is sent.
            if (myMaterialInfo.myActiveHueRangeList != null && myMaterialInfo.myActiveHueRangeCount > 0)
            {
                m.SetVectorArray(MaterialUtils._Ranges, myMaterialInfo.myActiveHueRangeList);
                m.SetVectorArray(MaterialUtils._RangesColors, myMaterialInfo.myActiveHueRangeColorsList);
                m.SetInt(MaterialUtils._RangesLength, myMaterialInfo.myActiveHueRangeCount);
            }
            else
            {
                m.SetInt(MaterialUtils._RangesLength, 0);
            }

            m.SetInt(MaterialUtils._StencilMask, myMaterialInfo._StencilMask);
            // The compare function is written as a float, while the stencil mask goes in as an
            // int.
            m.SetFloat(MaterialUtils._StencilComp, myMaterialInfo._StencilComp);
            m.SetInt(MaterialUtils._USE_FOW, myMaterialInfo._USE_FOW?1:0);
            m.SetInt(MaterialUtils._DEBUG_FOW, myMaterialInfo._DEBUG_FOW?1:0);
            m.SetInt(MaterialUtils._Outline, myMaterialInfo._Outline?1:0);

            // With blending off the stored factors are ignored and standard alpha blending,
            // SrcAlpha with OneMinusSrcAlpha, is written.
            if (myMaterialInfo.myIsBlending)
            {
                m.SetInt(MaterialUtils._MySrcMode, myMaterialInfo.mySrcMode);
                m.SetInt(MaterialUtils._MyDstMode, myMaterialInfo.myDstMode);
            }
            else
            {
                m.SetInt(MaterialUtils._MySrcMode, (int)BlendMode.SrcAlpha);
                m.SetInt(MaterialUtils._MyDstMode, (int)BlendMode.OneMinusSrcAlpha);
            }

            m.SetTexture(MaterialUtils._MainTex, myMaterialInfo.myTexture);
        }

        /// <summary>
        /// Finds or creates the shared Material matching this holder's parameters. If the holder
        /// already links to an entry equal to the lookup result, it returns with nothing changed.
        /// Otherwise the old entry loses one user, freeing its Material at zero. A miss then builds
        /// a Material through setupShaderData and stores a parameter copy as a new entry, while a
        /// hit copies the cached parameters and Material into this holder. Either way the entry
        /// gains a user and becomes this holder's link.
        /// </summary>
        private void processMaterial()
        {
            MaterialInfo cachedShaderParameters = null;

            cachedMaterials.TryGetValue(myMaterialInfo, out cachedShaderParameters);

            MaterialInfo oldCache = myMaterialInfo._sys_cached;

            // On a miss cachedShaderParameters is null and Equals against null is false, so the
            // early return only happens on a hit that is this holder's own entry.
            if (oldCache != null)
            {
                // if the same shader parameters leave
                if (oldCache.Equals(cachedShaderParameters))
                    return;


                // free old shader parameters
                _sysFreeMaterial(oldCache);
            }

            // create new shader parameters or increment usage count
            if (cachedShaderParameters == null)
            {
                // Cache miss: a new entry and a new Material are created for exactly these
                // parameters.
                cachedShaderParameters = allocMaterialInfo();

                Material material = MaterialUtils.allocMaterialHSBA(myMaterialName);
                
                setupShaderData(material);

                myMaterialInfo.myMaterial = material;

                myMaterialInfo.copyTo(cachedShaderParameters);
                cachedMaterials[cachedShaderParameters] = cachedShaderParameters;
            }
            else
            {
                // On a hit the holder takes the cached values, including myMaterial. They already
                // match under Equals, so only fields Equals ignores, such as the darken times,
                // change.
                cachedShaderParameters.copyTo(myMaterialInfo);
            }

            // The link is set only after the old entry was released above, so a holder counts
            // toward at most one entry.
            cachedShaderParameters._sys_usage_counter++;
            myMaterialInfo._sys_cached = cachedShaderParameters;

            //Alloc material
            myRenderer.sharedMaterial = myMaterialInfo.myMaterial;
        }

        /// <summary>
        /// Brings the renderer's material up to date. It first refreshes the part and particle
        /// holders flagged by setters. Then, for the five HSBA-family shaders, it computes tile
        /// counts and the final HSBA and RGBT, settles the shader and passes on to the cache. Any
        /// other shader is set on the current shared material directly, with no parameters or
        /// caching.
        /// </summary>
        public virtual void updateShader()
        {
            // A holder without a renderer has nowhere to put a material, so this fails with
            // LoadException.
            if (myRenderer == null)
                throw new LoadException("Renderer == null, please notify dana about this exception");

            // update children if there are updates
            if (myNeedUpdateChildren)
            {
                // Every part holder is refreshed here, tech parts included, and each call in turn
                // recurses through its own flags.
                List<SequencePart> parts = myTDC.GetBaseObject().getParts();
                for (int i = 0; i < parts.Count; i++)
                {
                    RendererHolder rendererHolder = parts[i].mySequencePart.rendererHolder;
                    if (rendererHolder != null)
                        rendererHolder.updateShader();
                }

                myNeedUpdateChildren = false;
            }

            if (myNeedUpdateParticles)
            {
                ParticlesComponent particleC = myTDC.GetBaseObject().getEntity().GetComponent<ParticlesComponent>(ParticlesComponent.index);
                if (particleC != null)
                {
                    ActionList<ParticlesObject> particles = particleC.GetParticles();
                    for (int i = 0; i < particles.size(); i++)
                    {
                        RendererHolder rendererHolder = particles.get(i).rendererHolder;
                        if (rendererHolder != null)
                            rendererHolder.updateShader();
                    }
                }

                myNeedUpdateParticles = false;
            }


            // basic shader without effects
            if (myMaterialInfo.myShader != MaterialUtils.shaderHSBA &&
                myMaterialInfo.myShader != MaterialUtils.shaderHSBAWithTiling &&
                myMaterialInfo.myShader != MaterialUtils.shaderComplexTint &&
                myMaterialInfo.myShader != MaterialUtils.shaderUVParticles &&
                myMaterialInfo.myShader != MaterialUtils.shaderAdditiveSoft)
            {
                // Only the shader on the existing shared material changes; the cache and
                // MaterialInfo are not involved.
                myRenderer.sharedMaterial.shader = myMaterialInfo.myShader;
                return;
            }

            // complex color tint shader
            if (myMaterialInfo.myShader == MaterialUtils.shaderComplexTint)
            {
                // Complex tint takes its own path and skips the HSBA and RGBT calculation below.
                processComplexTintMaterial();
                return;
            }

            if (myMaterialInfo.myIsTiled)
            {
                // The tiling shader is also put on the material currently assigned to the
                // renderer.
                myRenderer.sharedMaterial.shader = MaterialUtils.shaderHSBAWithTiling;
                // Tile counts are the object scale divided by the tiling scale, with the sign
                // dropped. Example: scale X of -3 with tiling scale 1.5 gives 2 tiles. When
                // IsRotated is set, the X and Y counts swap.
                float tilesX = Mathf.Abs(myTDC.GetScaleX() / myTilingScaleX);
                float tilesY = Mathf.Abs(myTDC.GetScaleY() / myTilingScaleY);
                if (IsRotated)
                {
                    myMaterialInfo.myTilesX = tilesY;
                    myMaterialInfo.myTilesY = tilesX;
                }
                else
                {
                    myMaterialInfo.myTilesX = tilesX;
                    myMaterialInfo.myTilesY = tilesY;
                }
            }

            // Final HSBA from the three layers; this feeds both the cache key and the shader.
            myMaterialInfo.myHSBA = calculateHSBA();

            Vector4 rgbt = calculateRGBT();
            // Converts the chosen tint (r, g, b, weight) into a premultiplied colour and a keep
            // factor. Example: (1, 0.5, 0, 0.4) becomes (0.4, 0.2, 0, 0.6), and the default (1, 1,
            // 1, 0) becomes (0, 0, 0, 1).
            myMaterialInfo.myRGBT = new Vector4(rgbt.x * rgbt.w,
                rgbt.y * rgbt.w, rgbt.z * rgbt.w, 1 - rgbt.w);

            // switch to smart hsba-shader if it's not complex-only shader
            if (myMaterialInfo.myShader != MaterialUtils.shaderUVParticles
                && myMaterialInfo.myShader != MaterialUtils.shaderAdditiveSoft)
            {
                // The plain and tiling HSBA shaders are swapped to whichever one matches
                // myIsTiled, while the UV particle and additive soft shaders keep their own.
                if (myMaterialInfo.myShader != MaterialUtils.shaderAlphaBlended)
                {
                    if (myMaterialInfo.myIsTiled)
                    {
                        myMaterialInfo.myShader = MaterialUtils.shaderHSBAWithTiling;
                    }
                    else
                    {
                        myMaterialInfo.myShader = MaterialUtils.shaderHSBA;
                    }
                }
            }

            // Must come last, because the lookup key includes the shader and values set above.
            processMaterial();
        }

        /// <summary>
        /// Turns tiling on with whatever tiling scale is already stored; updateShader applies it.
        /// </summary>
        public void tiling()
        {
            myMaterialInfo.myIsTiled = true;
        }

        /// <summary>
        /// Sets the scale that covers one tile, then turns tiling on.
        /// </summary>
        public void tiling(float scaleX, float scaleY)
        {
            myTilingScaleX = scaleX;
            myTilingScaleY = scaleY;
            tiling();
        }

        /// <summary>
        /// Takes effect at the next updateShader, which then selects the plain HSBA shader.
        /// </summary>
        public void resetTiling()
        {
            myMaterialInfo.myIsTiled = false;
            myTilingScaleX = 1;
            myTilingScaleY = 1;
        }

        public float getTilingScaleX()
        {
            return myTilingScaleX;
        }

        public float getTilingScaleY()
        {
            return myTilingScaleY;
        }

        /// <summary>
        /// Hit test against the alpha of this renderer, handled by BaseObject.
        /// </summary>
        public bool testAlphaForHit(RaycastHit hit)
        {
            return BaseObject.testAlphaForHit(hit, myRenderer);
        }

        /// <summary>
        /// Writes straight to the shared material, which every holder on the same cache entry uses,
        /// and bypasses MaterialInfo, so the cache key does not reflect the change.
        /// </summary>
        public void _sys_setColor(int id, Color color)
        {
            myRenderer.sharedMaterial.SetColor(id, color);
        }


        /// <summary>
        /// Stored only; the UV particle and tiling shaders receive the rectangle at the next
        /// updateShader.
        /// </summary>
        public void setUVs(float uv0X, float uv0Y, float uv1X, float uv1Y)
        {
            myMaterialInfo._UVX0 = uv0X;
            myMaterialInfo._UVY0 = uv0Y;
            myMaterialInfo._UVX1 = uv1X;
            myMaterialInfo._UVY1 = uv1Y;
        }

        /// <summary>
        /// Stored only, applied and matched at the next updateShader.
        /// </summary>
        public void setTexture(Texture texture)
        {
            myMaterialInfo.myTexture = texture;
        }

        public Texture getTexture()
        {
            return myMaterialInfo.myTexture;
        }

        /// <summary>
        /// Read by the complex tint path; other shaders do not receive the colour.
        /// </summary>
        public void setColor(Color color)
        {
            myMaterialInfo.myColor = color;
        }

        public Color getColor()
        {
            return myMaterialInfo.myColor;
        }

        /// <summary>
        /// Only records the name and the requested shader; the Material is created later by
        /// updateShader.
        /// </summary>
        public void allocMaterial(string materialName, Shader shader)
        {
            myMaterialName = materialName;
            myMaterialInfo.myShader = shader;
        }

        /// <summary>
        /// Puts the other renderer's material on this one directly, with no cache counters changed
        /// and this holder's MaterialInfo untouched.
        /// </summary>
        public void _sys_copyFrom(RendererHolder rendererHolder)
        {
            myRenderer.sharedMaterial = rendererHolder.myRenderer.sharedMaterial;
        }

        public bool Enabled
        {
            get { return myRenderer.enabled; }
            set { myRenderer.enabled = value; }
        }

        /// <summary>
        /// Drops one user of the entry. At zero it removes the entry and frees whatever material is
        /// on this renderer at that moment; in processMaterial this runs before the renderer's
        /// material is replaced.
        /// </summary>
        private void _sysFreeMaterial(MaterialInfo cache)
        {
            if (--cache._sys_usage_counter == 0)
            {
                cachedMaterials.Remove(cache);

                if (myRenderer.sharedMaterial != null)
                    MaterialUtils.freeMaterial(myRenderer.sharedMaterial);
                
                freeMaterialInfo(cache);
            }
        }

        /// <summary>
        /// Gives back this holder's cache use, or frees the renderer's material directly if the
        /// holder never joined the cache. The _sys_cached link itself is not cleared here.
        /// </summary>
        public void freeMaterial()
        {
            MaterialInfo cache = myMaterialInfo._sys_cached;
            if (cache != null)
            {
                _sysFreeMaterial(cache);
            }
            else if (myRenderer.sharedMaterial != null)
            {
                MaterialUtils.freeMaterial(myRenderer.sharedMaterial);
            }

            freeMaterialInfo(myMaterialInfo);
        }
    }
}
