/*
 * Ties a Unity GameObject to an entity of the entity engine and builds a tree of scene objects on
 * top of both. Awake makes the entity with a back reference to the object, and destroy or Unity's
 * OnDestroy tears it down once, guarded by myIsAlive. Parent and child links are kept in
 * myChildren alongside the Unity transform hierarchy; searching, layout and serialization walk
 * that list. The static fields hold the mouse state that all objects share: the collider-to-object
 * map, and the hovered, pressed and dragged objects. Each frame, processMouse drives the hover,
 * click and drag callbacks from that state. The window fields give each object a rectangle that
 * layout fits to its children and that the alignment holder exposes as calc vars.
 */
using System;
using System.Collections.Generic;
using App;
using Audio;
using Editor;
using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.based.text;
using ni.serialization;
using ni.ui;
using ni.ui.alignment;
using ni.ui.dragdrop;
using ni.utils.calc;
using ni.utils.str;
using Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ni.game.based
{
    /// <summary>
    ///     A scene object: a behaviour on its own GameObject, with its entity (transform data, renderer,
    ///     update reference), its named children, its hover collider and mouse handlers, its event
    ///     listeners and destroy handlers, its parts, and its JSON description.
    /// </summary>
    public class BaseObject : MonoBehaviour, IAlphable, IDestroyable, IWindowControl
    {
        /// <summary>
        /// The JSON keys that serialize writes and _unSerializeImpl reads. KEY_CLASS picks the type
        /// of each child when it is read back. The two window keys are written together, and only
        /// when the size is not zero.
        /// </summary>
        private const string KEY_CLASS = "class";
        private const string KEY_NAME = "name";
        private const string KEY_Z = "z";
        private const string KEY_ACTIVE = "active";
        private const string KEY_CHILDREN = "children";
        private const string KEY_WINDOW_WIDTH = "myWindowWidth";
        private const string KEY_WINDOW_HEIGHT = "myWindowHeight";

        /// <summary>The hover colliders of the scene and the objects they belong to.</summary>
        private static readonly Dictionary<Collider, BaseObject> myHoverColliders = new Dictionary<Collider, BaseObject>();
        /// <summary>
        /// A shared buffer for Physics.RaycastNonAlloc, so only the first 64 hits of a frame are
        /// looked at and no array is allocated per frame.
        /// </summary>
        private static readonly RaycastHit[] myHits = new RaycastHit[64];
        /// <summary>
        /// At most one object is hovered at a time. processMouse sets it to the nearest hover
        /// collider that passes its tests, and onDestroyEvent clears it when that object dies.
        /// </summary>
        private static BaseObject myHovered;
        /// <summary>The objects whose hover collider the mouse ray hits, covered or not.</summary>
        private static HashSet<BaseObject> myRaycasted = new HashSet<BaseObject>();
        /// <summary>
        /// The object a mouse button went down on, kept until that same button goes up.
        /// myPressedRight tells which button it was, and myDragged is set only once the mouse moves
        /// while that button is held.
        /// </summary>
        private static BaseObject myPressed;
        private static BaseObject myDragged;
        private static bool myPressedRight;
        /// <summary>
        /// The mouse position at the previous processMouse call; a drag's delta is measured from
        /// it.
        /// </summary>
        private static Vector3 myLastMouse;

        /// <summary>
        /// Null until initializeRendererHolder runs. The alpha, darken and enable methods then do
        /// nothing, and getAlpha reports 1.
        /// </summary>
        public RendererHolder rendererHolder;
        public ActionCallback myLBClickDelegate;
        /// <summary>
        /// Holds the drag delegates given by setDDListeners. onDrag forwards each move to it, and
        /// it is stopped when the pressed button is released.
        /// </summary>
        public readonly DragDropHelper DDHelper = new DragDropHelper();

        /// <summary>
        /// Kept apart from the GameObject's name. Name searches, addPart and serialization use the
        /// GameObject name, not this value.
        /// </summary>
        protected Str myName = Str.Empty;
        protected Collider myCollider;
        protected bool myNeedInternalLayout = true;

        /// <summary>
        /// Made in Awake and handed back to the engine in onDestroyEvent.
        /// </summary>
        private ForwardingEntity myEntity;
        /// <summary>
        /// Cached on first use by TransformDataComponent. Until then, placing a child updates only
        /// its transform, and the data is seeded from that transform later.
        /// </summary>
        private ObjectTransform myTransformData;
        /// <summary>
        /// Kept in step with the Unity parent by addChild and the Parent setter. detachFromParent
        /// clears it but leaves the transform where it is.
        /// </summary>
        private BaseObject myParent;
        /// <summary>
        /// Kept in the order children were added; layout, serialization, name search and
        /// forEachChildren all follow this order.
        /// </summary>
        private readonly LinkedList<BaseObject> myChildren = new LinkedList<BaseObject>();
        /// <summary>
        /// A subset of myChildren that serialize skips. Parts always go here, and removing a child
        /// from the parent takes it out of both collections.
        /// </summary>
        private readonly HashSet<BaseObject> myNotSerializedChildren = new HashSet<BaseObject>();
        private readonly List<SequencePart> myParts = new List<SequencePart>();
        /// <summary>
        /// The holders made by listenEvents, all unlistened when the object is destroyed.
        /// </summary>
        private readonly List<IListenerHolder> myListeners = new List<IListenerHolder>();
        private readonly Hook myDestroyHook = new Hook();
        /// <summary>
        /// Set from outside through _setWindowLayer; a non-null value makes this object the window
        /// that getParentWindow reports for itself and its descendants.
        /// </summary>
        private WindowsLayer myWindowLayer;
        /// <summary>
        /// The collider that maps this object in myHoverColliders. When myHoverAlphaRenderer is
        /// set, hits are checked against that renderer's texture alpha.
        /// </summary>
        private Collider myHoverCollider;
        private Renderer myHoverAlphaRenderer;
        private ActionCallback myHoverEnterDelegate;
        private ActionCallback myHoverLeaveDelegate;
        private ActionCallback myRaycastEnterDelegate;
        private ActionCallback myRaycastLeaveDelegate;
        private ActionCallback myRBClickDelegate;
        /// <summary>
        /// True between hoverEnter and hoverLeave. clearHoverCollider and processMouse check it so
        /// that a leave is sent once only.
        /// </summary>
        private bool myIsMouseHovered;
        /// <summary>
        /// Turns false once, at the first destroy or OnDestroy. That stops the cleanup from running
        /// twice and makes processMouse ignore the object.
        /// </summary>
        private bool myIsAlive = true;
        private bool myVisible = true;
        private bool myEnabled = true;
        /// <summary>
        /// Once setMaxAABB has run, calculateMaxAABB returns myMaxAABB instead of the mesh box.
        /// </summary>
        private bool myHasMaxAABB;
        private Bounds myMaxAABB;

        /// <summary>
        /// When true, dispatchEvent also runs events whose target is any descendant, not only this
        /// object.
        /// </summary>
        public bool DispatchChildren { get; set; }

        /// <summary>
        /// Set by addPart. isTechPartType, hasPartType and the bounds methods test it.
        /// </summary>
        public PartTypeEnum PartType { get; set; }

        /// <summary>Creates a GameObject holding a new object of the given type (T when null).</summary>
        public static T createObject<T>(Type type = null, bool callOnCreate = true) where T : BaseObject
        {
            // The cast fails when the given type is not a T. The GameObject takes the type's name,
            // and reading a description renames it afterwards.
            Type objectType = type ?? typeof(T);
            var gameObject = new GameObject(objectType.Name);
            // Adding the component to the new, active GameObject runs Awake at once, so the entity
            // exists before onCreated or any other call.
            var baseObject = (T)gameObject.AddComponent(objectType);
            // _unSerializeImpl passes false so that a child's onCreated runs only after it has
            // read its own description.
            if (callOnCreate)
            {
                baseObject.onCreated();
            }
            return baseObject;
        }

        private void Awake()
        {
            // Here a lookup by the engine's component key is relied on to give the entity the
            // component, as TransformDataComponent also does. Only the ObjectReference result is
            // used, to link the entity back to this object for the entity systems.
            EntityEngine engine = GameContext.entityEngine;
            myEntity = engine.createEntity();
            ObjectReference reference = myEntity.GetComponent<ObjectReference>(engine.getComponentKey<ObjectReference>());
            reference.myBaseObject = this;
            myEntity.GetComponent<RendererComponent>(engine.getComponentKey<RendererComponent>());
            myEntity.GetComponent<TweenController>(engine.getComponentKey<TweenController>());
            myEntity.GetComponent<NameComponent>(engine.getComponentKey<NameComponent>());
            // Runs after the standard components exist but before addEntity, so subclasses can add
            // their own components before the engine sees the entity.
            onBaseObjectConstructed(myEntity);
            engine.addEntity(myEntity);
        }

        /// <summary>Called once the entity of a new object exists, before it joins the engine.</summary>
        protected virtual void onBaseObjectConstructed(ForwardingEntity thisEntity)
        {
        }

        /// <summary>Called when the object is made (or read from its description) and ready.</summary>
        protected virtual void onCreated()
        {
        }

        /// <summary>
        /// The public way to run onCreated for objects made with callOnCreate false.
        /// </summary>
        public void explicitOnCreated()
        {
            onCreated();
        }

        /// <summary>Lets go of what the object shows (the editor's panels and windows drop their entity).</summary>
        public virtual void reset()
        {
        }

        public T addComponent<T>() where T : Component
        {
            return gameObject.AddComponent<T>();
        }

        public ForwardingEntity getEntity()
        {
            return myEntity;
        }

        /// <summary>The entity's transform data; when the entity has none, made on first use from the object's transform.</summary>
        public ObjectTransform TransformDataComponent
        {
            get
            {
                // The first lookup by ObjectTransform.index finds existing data, and null means
                // the entity has none. The lookup by the engine key then makes it, seeded from the
                // local transform with the z scale dropped and only the z Euler angle kept. For
                // example, a local scale of (2, 3, 1) and an angle of 90 give SetScale(2, 3) and
                // SetXYAngle(90).
                if (myTransformData == null)
                {
                    myTransformData = myEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
                    if (myTransformData == null)
                    {
                        myTransformData = myEntity.GetComponent<ObjectTransform>(GameContext.entityEngine.getComponentKey<ObjectTransform>());
                        myTransformData.SetPosition(transform.localPosition);
                        myTransformData.SetScale(transform.localScale.x, transform.localScale.y);
                        myTransformData.SetXYAngle(transform.localEulerAngles.z);
                    }
                    // The back link is set every time the cache fills, whether the data was found
                    // or made.
                    myTransformData.SetBaseObject(this);
                }
                return myTransformData;
            }
        }

        public Transform _sys_transform
        {
            get { return transform; }
        }

        public Str getName()
        {
            return myName;
        }

        public void setName(Str name)
        {
            myName = name;
        }

        #region children

        public BaseObject Parent
        {
            get { return myParent; }
            // A non-null parent goes through addChild, which keeps the local position and moves
            // the object to the end of the new parent's children, even when that is its current
            // parent. Null detaches it and unparents the transform with worldPositionStays false,
            // so its local values become world values.
            set
            {
                if (value != null)
                {
                    value.addChild(this);
                }
                else
                {
                    detachFromParent();
                    transform.SetParent(null, false);
                }
            }
        }

        /// <summary>
        /// Removes the object from both of its parent's collections but leaves the Unity transform
        /// parent unchanged; each caller sets or keeps that itself.
        /// </summary>
        private void detachFromParent()
        {
            if (myParent != null)
            {
                myParent.myChildren.Remove(this);
                myParent.myNotSerializedChildren.Remove(this);
                myParent = null;
            }
        }

        /// <summary>Makes the object a child of this one, keeping its local position.</summary>
        public void addChild(BaseObject child)
        {
            // Detaching first means an object is never in two children lists. SetParent with false
            // keeps the local values, so the child's world position changes with the new parent.
            child.detachFromParent();
            child.myParent = this;
            myChildren.AddLast(child);
            child.transform.SetParent(transform, false);
        }

        /// <summary>
        ///     Makes the object a child of this one at the given local position; a child that is not
        ///     serializable is not written into this object's description.
        /// </summary>
        public void addChild(BaseObject child, Vector3 position, bool isSerializable = true)
        {
            // The child is marked as not serialized only after addChild, because addChild detaches
            // it from its old parent. That step would remove it from this set if it were already a
            // child here.
            addChild(child);
            if (!isSerializable)
            {
                myNotSerializedChildren.Add(child);
            }
            child.transform.localPosition = position;
            // Transform data that has not been made yet will be seeded from the new local position
            // when it is first read.
            if (child.myTransformData != null)
            {
                child.myTransformData.SetPosition(position);
            }
        }

        /// <summary>The children as they are now: a list of the caller's own, which their leaving does not change.</summary>
        public LinkedList<BaseObject> getChildren()
        {
            return new LinkedList<BaseObject>(myChildren);
        }

        /// <summary>The first object of type T named so among the descendants, nearest first.</summary>
        public T getChildByName<T>(string childName) where T : BaseObject
        {
            // Only the first object found by name is tested against T. If that object is not a T,
            // the result is null even when a deeper object with the same name is one.
            return _findChildByNameDeep(childName) as T;
        }

        public BaseObject getChildByName(string childName)
        {
            return _findChildByNameDeep(childName);
        }

        /// <summary>Sets the (localized) text of the named text child.</summary>
        public void setText(string childName, string text, string argument = "")
        {
            // Does nothing when no child has that name or when the first one found is not a
            // TextObjectTMP.
            TextObjectTMP textObject = getChildByName<TextObjectTMP>(childName);
            if (textObject != null)
            {
                textObject.setText(text, argument);
            }
        }

        public void setTextAsIs(string childName, string text)
        {
            TextObjectTMP textObject = getChildByName<TextObjectTMP>(childName);
            if (textObject != null)
            {
                textObject.setTextAsIs(text);
            }
        }

        public BaseObject _findChildByNameDeep(string childName)
        {
            // All direct children are checked by their GameObject name first, and only then does
            // the search go down into each child in turn. For example, a great-grandchild under
            // the first child is found before a grandchild under the second.
            foreach (BaseObject child in myChildren)
            {
                if (child.name == childName)
                {
                    return child;
                }
            }
            foreach (BaseObject child in myChildren)
            {
                BaseObject found = child._findChildByNameDeep(childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Visits the children of type T (and theirs, when deep) until the visitor returns false.</summary>
        public bool forEachChildren<T>(Func<T, bool> visitor, bool deep = false) where T : BaseObject
        {
            // Walks a snapshot, so the visitor may add or remove children. Each child is visited
            // before its own children. Children that are not a T are still descended into when
            // deep, and a false from any level stops the whole walk.
            foreach (BaseObject child in new List<BaseObject>(myChildren))
            {
                T typed = child as T;
                if (typed != null && !visitor(typed))
                {
                    return false;
                }
                if (deep && !child.forEachChildren(visitor, true))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The window this object lies in: the nearest of itself and its parents that a window layer holds.</summary>
        public BaseObject getParentWindow()
        {
            // Starts with the object itself, so a window object reports itself.
            for (BaseObject current = this; current != null; current = current.myParent)
            {
                if (current.myWindowLayer != null)
                {
                    return current;
                }
            }
            return null;
        }

        public void _setWindowLayer(WindowsLayer windowLayer)
        {
            myWindowLayer = windowLayer;
        }

        public WindowsLayer getWindowLayer()
        {
            return myWindowLayer;
        }

        /// <summary>Runs a window event whose target lies in this object; says whether it did.</summary>
        public bool dispatchEvent(WindowEvent windowEvent)
        {
            // The target must be this object, or, with DispatchChildren, a strict descendant. Any
            // other target is left for other windows to handle.
            if (windowEvent.Target is BaseObject target && (target == this || DispatchChildren && target.isDescendantOf(this)))
            {
                windowEvent.dispatch();
                return true;
            }
            return false;
        }

        private bool isDescendantOf(BaseObject ancestor)
        {
            // Starts at the parent, so an object is never its own descendant.
            for (BaseObject current = myParent; current != null; current = current.myParent)
            {
                if (current == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region activity

        public void setActive(bool isActive)
        {
            // onSetActive runs even when the state does not change.
            gameObject.SetActive(isActive);
            onSetActive(isActive);
        }

        protected virtual void onSetActive(bool isActive)
        {
        }

        public bool isActive()
        {
            // Reads only the object's own flag. isActiveDeeply also requires every parent to be
            // active and the object not yet destroyed, and processMouse uses that stricter test.
            return gameObject.activeSelf;
        }

        public bool isActiveDeeply()
        {
            return myIsAlive && gameObject.activeInHierarchy;
        }

        public bool Visible
        {
            get { return myVisible; }
            set
            {
                // Visible and the enabled flag are stored separately and combined in
                // _sys_setEnabled, so either one alone can hide the renderer.
                myVisible = value;
                _sys_setEnabled();
            }
        }

        public void setEnabled(bool isEnabled)
        {
            myEnabled = isEnabled;
            _sys_setEnabled();
        }

        public bool isEnabled()
        {
            return myEnabled;
        }

        /// <summary>Draws the object only while it is both enabled and visible.</summary>
        protected virtual void _sys_setEnabled()
        {
            if (rendererHolder != null)
            {
                rendererHolder.Enabled = isEnabled() && Visible;
            }
        }

        public bool isAlive()
        {
            // The `this != null` test uses Unity's overloaded equality, which is false once the
            // component has been destroyed, even though the C# reference remains.
            return myIsAlive && this != null;
        }

        #endregion

        #region updates and events

        public void registerForUpdates()
        {
            // A flag read on the entity's ObjectReference. addCollider sets it too, and nothing in
            // this class clears it except unRegisterForUpdates.
            myEntity.GetComponent<ObjectReference>(ObjectReference.index).myIsUpdate = true;
        }

        public void unRegisterForUpdates()
        {
            myEntity.GetComponent<ObjectReference>(ObjectReference.index).myIsUpdate = false;
        }

        /// <summary>The frame update of an object registered for updates (ObjectUpdateSystem).</summary>
        public void _update()
        {
            onUpdateEvent();
        }

        protected virtual void onUpdateEvent()
        {
        }

        /// <summary>Listens to events of type T until the object is destroyed.</summary>
        public IListenerHolder listenEvents<T>(EventCallback<T> callback) where T : AbstractEvent
        {
            // The holder is also returned, so a caller can unlisten earlier; unlistenAllEvents
            // calls unlisten on every holder kept in myListeners, including any already
            // unlistened.
            IListenerHolder holder = GameContext.eventRouter.registerListener(callback);
            myListeners.Add(holder);
            return holder;
        }

        public void unlistenAllEvents()
        {
            for (int i = 0; i < myListeners.Count; i++)
            {
                myListeners[i].unlisten();
            }
            myListeners.Clear();
        }

        public void captureWheelEvent(float wheel, EventDispatcher.Event wheelEvent)
        {
        }

        public void bubbleWheelEvent(float wheel, EventDispatcher.Event wheelEvent)
        {
        }

        #endregion

        #region destroy

        /// <summary>
        /// A key is optional. Only handlers added with a key can be taken back by
        /// getHandlerAndRemove.
        /// </summary>
        public void addDestroyHandler(HookHandler handler, Str key = null)
        {
            myDestroyHook.addHandler(handler, key);
        }

        /// <summary>Takes back the destroy handler added under the key; null when there is none.</summary>
        public HookHandler getHandlerAndRemove(Str key)
        {
            return myDestroyHook.getHandlerAndRemove(key);
        }

        /// <summary>Destroys the object and its children: destroy handlers, listeners, entity, GameObject.</summary>
        public void destroy()
        {
            // The flag is cleared first, so a re-entrant destroy from a handler, or the later
            // OnDestroy, does nothing. Children are destroyed from a snapshot because each one
            // detaches itself from myChildren. Unity's Destroy takes effect at the end of the
            // frame.
            if (!myIsAlive)
            {
                return;
            }
            myIsAlive = false;
            onDestroyEvent();
            foreach (BaseObject child in new List<BaseObject>(myChildren))
            {
                child.destroy();
            }
            detachFromParent();
            Object.Destroy(gameObject);
        }

        /// <summary>
        /// Destroys a Unity object, after delay seconds when given, without any BaseObject cleanup.
        /// </summary>
        public static void destroy(Object obj, float delay = 0f)
        {
            Object.Destroy(obj, delay);
        }

        /// <summary>What destroying does for this object; overrides call the base.</summary>
        protected virtual void onDestroyEvent()
        {
            // Destroy handlers run first, while listeners, colliders and the entity are still in
            // place. The shared mouse fields are cleared so that processMouse never acts on a dead
            // object. The entity is handed back last.
            myDestroyHook.processHandlers();
            unlistenAllEvents();
            if (myAlignmentHolder != null)
            {
                myAlignmentHolder.removeAlignmentRules();
            }
            clearHoverCollider();
            myRaycasted.Remove(this);
            if (myHovered == this)
            {
                myHovered = null;
            }
            if (myPressed == this)
            {
                myPressed = null;
                myDragged = null;
            }
            GameContext.entityEngine.destroyEntity(myEntity);
        }

        /// <summary>
        /// Covers a GameObject that Unity destroys by another route, for example with its parent.
        /// It runs the same cleanup once but does not walk the children, which get their own
        /// OnDestroy when Unity destroys them.
        /// </summary>
        private void OnDestroy()
        {
            if (myIsAlive)
            {
                myIsAlive = false;
                onDestroyEvent();
                detachFromParent();
            }
        }

        #endregion

        #region rendering

        /// <summary>
        /// The shader is updated straight after the value is set. Without a renderer holder the
        /// call does nothing.
        /// </summary>
        public virtual void setAlpha(float value)
        {
            if (rendererHolder != null)
            {
                rendererHolder.setAlpha(value);
                rendererHolder.updateShader();
            }
        }

        public virtual float getAlpha()
        {
            return rendererHolder != null ? rendererHolder.getAlpha() : 1f;
        }

        public void setDarken(bool darken = true, bool forcedMode = false)
        {
            // Darkens the object's own renderer and each part, but not its other children.
            if (rendererHolder != null)
            {
                rendererHolder._setDarken(darken, forcedMode);
            }
            for (int i = 0; i < myParts.Count; i++)
            {
                myParts[i].mySequencePart.setDarken(darken, forcedMode);
            }
        }

        /// <summary>Makes the object drawn: a mesh renderer and its holder, bound to the entity.</summary>
        public void initializeRendererHolder()
        {
            // Reuses an existing MeshRenderer. The holder takes the transform data, made here if
            // needed, and a condition that always holds. Storing it in the entity's
            // RendererComponent lets the entity systems reach it; a second call replaces the
            // holder.
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer == null)
            {
                meshRenderer = gameObject.AddComponent<MeshRenderer>();
            }
            rendererHolder = new RendererHolder(meshRenderer, TransformDataComponent, () => true);
            myEntity.GetComponent<RendererComponent>(RendererComponent.index).rendererHolder = rendererHolder;
        }

        /// <summary>The entity's animation component (the one updating this object, when bound).</summary>
        public AnimationComponent Animation
        {
            get { return myEntity.GetComponent<AnimationComponent>(AnimationComponent.index); }
        }

        /// <summary>The frame update the animation component gives a bound object.</summary>
        public virtual void update(float deltaTime, float gameplayDeltaTime)
        {
        }

        /// <summary>Ends the object's animation; true when it has ended now (the callback is called).</summary>
        public virtual bool _sys_stopFinalization(ActionCallback endOfAnimation, SequenceSwitchType sequenceSwitchType = SequenceSwitchType.Normal)
        {
            // The base object has no animation, so it ends at once and calls the callback
            // synchronously; the switch type is not used here.
            if (endOfAnimation != null)
            {
                endOfAnimation();
            }
            return true;
        }

        public void applyModifications()
        {
            onApplyModifications();
        }

        protected virtual void onApplyModifications()
        {
        }

        public virtual Str getAnimatorType()
        {
            return Str.Empty;
        }

        #endregion

        #region parts

        public static bool isTechPartType(PartTypeEnum partType)
        {
            // Exactly three part types count as technical: shadow, hotzone and bounds.
            return partType == PartTypeEnum.shadow || partType == PartTypeEnum.hotzone || partType == PartTypeEnum.bounds;
        }

        public List<SequencePart> getParts()
        {
            return myParts;
        }

        public bool isComposite()
        {
            // Only parts count here; an object with plain children and no parts is not composite.
            return myParts.Count > 0;
        }

        /// <summary>Adds a part object under this one at the given offset.</summary>
        public void addPart(Str partName, BaseObject part, Vector3 offset, PartTypeEnum partType, bool independent)
        {
            // The part's GameObject is renamed to the part name, so getChildByName finds it too.
            // It is added as a child that is not serialized, so descriptions skip parts.
            part.PartType = partType;
            part.name = partName.String;
            myParts.Add(new SequencePart { mySequenceName = partName, mySequencePart = part, myIndependent = independent });
            addChild(part, offset, false);
        }

        public void removePart(BaseObject part)
        {
            // Goes backwards so that RemoveAt does not skip entries, which removes every entry for
            // that part. It detaches the part only if it is still this object's child, and it
            // neither destroys it nor changes its transform parent.
            for (int i = myParts.Count - 1; i >= 0; i--)
            {
                if (myParts[i].mySequencePart == part)
                {
                    myParts.RemoveAt(i);
                }
            }
            if (part.myParent == this)
            {
                part.detachFromParent();
            }
        }

        public BaseObject getPart(Str partName)
        {
            // When two parts share a name, the first one added wins.
            for (int i = 0; i < myParts.Count; i++)
            {
                if (myParts[i].mySequenceName == partName)
                {
                    return myParts[i].mySequencePart;
                }
            }
            return null;
        }

        public bool hasPartType(PartTypeEnum partType)
        {
            for (int i = 0; i < myParts.Count; i++)
            {
                if (myParts[i].mySequencePart.PartType == partType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Keeps the Up parts in front of the objects of the given layer at depth y.</summary>
        public void updateUpPartsPosition(int layer, float y)
        {
            for (int i = 0; i < myParts.Count; i++)
            {
                BaseObject part = myParts[i].mySequencePart;
                if (part.PartType == PartTypeEnum.Up || part.PartType == PartTypeEnum.FastUp)
                {
                    // Keeps x and y and sets the local z to upZ minus ownZ. Here ownZ is the depth
                    // ComputeDepth gives for the layer and y, and upZ is the depth one layer past
                    // the given one, plus 0.001. When the owner sits at ownZ, the part's world z
                    // comes out at upZ.
                    Vector3 position = part.transform.localPosition;
                    float ownZ = ObjectTransform.ComputeDepth(layer, y);
                    float upZ = -(layer + 1) * ObjectTransform.LAYERS_DISTANCE + 0.001f;
                    part.transform.localPosition = new Vector3(position.x, position.y, upZ - ownZ);
                }
            }
        }

        #endregion

        #region bounds

        /// <summary>The local box of what the object draws now.</summary>
        public virtual Bounds calculateFrameAABB()
        {
            // The shared mesh's bounds are in the object's local space. With no mesh, the box has
            // zero size and sits at the origin.
            MeshFilter meshFilter = GetComponent<MeshFilter>();
            if (meshFilter != null && meshFilter.sharedMesh != null)
            {
                return meshFilter.sharedMesh.bounds;
            }
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>The largest local box the object may draw (set, or its frame box).</summary>
        public virtual Bounds calculateMaxAABB()
        {
            return myHasMaxAABB ? myMaxAABB : calculateFrameAABB();
        }

        public void setMaxAABB(Bounds aabb)
        {
            myMaxAABB = aabb;
            myHasMaxAABB = true;
        }

        public Bounds calculateMaxAABBForPartType(PartTypeEnum partType)
        {
            // Unions the max boxes of every part of that type, each moved by the part's local
            // position; part scale and rotation are ignored. The first box replaces the default
            // instead of being encapsulated, so the origin is not pulled in. For example, parts at
            // x 1 and 4 with half-widths 0.5 and 1 give x from 0.5 to 5; with no such part the
            // result is a zero box at the origin.
            var aabb = new Bounds();
            bool found = false;
            for (int i = 0; i < myParts.Count; i++)
            {
                BaseObject part = myParts[i].mySequencePart;
                if (part.PartType == partType)
                {
                    Bounds partAABB = part.calculateMaxAABB();
                    partAABB.center += part.transform.localPosition;
                    if (found)
                    {
                        aabb.Encapsulate(partAABB);
                    }
                    else
                    {
                        aabb = partAABB;
                        found = true;
                    }
                }
            }
            return aabb;
        }

        /// <summary>The local depth of the object's nearest-to-bottom drawn point.</summary>
        public float calculateBottomLocalZ()
        {
            // The largest local z of the max box.
            return calculateMaxAABB().max.z;
        }

        public static bool areIntersected(Vector3 position0, Bounds aabb0, Vector3 position1, Bounds aabb1)
        {
            // Compares x and y only and uses strict inequalities, so boxes that only touch do not
            // count. For example, [0,2] at 0 and [0,2] at 2 give 0 < 2 and 2 < 2, which is false.
            return position0.x + aabb0.min.x < position1.x + aabb1.max.x && position1.x + aabb1.min.x < position0.x + aabb0.max.x
                && position0.y + aabb0.min.y < position1.y + aabb1.max.y && position1.y + aabb1.min.y < position0.y + aabb0.max.y;
        }

        /// <summary>
        ///     Whether the bounds parts of this object and the other overlap; haveBounds tells whether both
        ///     have bounds parts, offset is how far the other reaches into this one (along the shorter overlap).
        /// </summary>
        public bool areBoundsIntersects(BaseObject other, out bool haveBounds, out Vector2 offset)
        {
            offset = Vector2.zero;
            haveBounds = hasPartType(PartTypeEnum.bounds) && other.hasPartType(PartTypeEnum.bounds);
            if (!haveBounds)
            {
                return false;
            }
            Bounds bounds0 = calculateMaxAABBForPartType(PartTypeEnum.bounds);
            Bounds bounds1 = other.calculateMaxAABBForPartType(PartTypeEnum.bounds);
            // The part boxes are local, so each is moved by its object's world position; rotation
            // and scale are not applied.
            bounds0.center += transform.position;
            bounds1.center += other.transform.position;
            // For example, x spans of [0,4] and [3,6] overlap by 1, and y spans of [0,10] and
            // [2,5] overlap by 3. X is the shorter overlap, and the other's centre 4.5 is not left
            // of 2, so offset.x is -1. A tie goes to y.
            float overlapX = Mathf.Min(bounds0.max.x, bounds1.max.x) - Mathf.Max(bounds0.min.x, bounds1.min.x);
            float overlapY = Mathf.Min(bounds0.max.y, bounds1.max.y) - Mathf.Max(bounds0.min.y, bounds1.min.y);
            if (overlapX <= 0f || overlapY <= 0f)
            {
                return false;
            }
            if (overlapX < overlapY)
            {
                offset.x = bounds1.center.x < bounds0.center.x ? overlapX : -overlapX;
            }
            else
            {
                offset.y = bounds1.center.y < bounds0.center.y ? overlapY : -overlapY;
            }
            return true;
        }

        #endregion

        #region window and layout

        /// <summary>
        /// The window's left and top edges are offsets from the object's position, with y measured
        /// downward. Its size is stored here unless a subclass overrides the accessors.
        /// </summary>
        private float myWindowX;
        private float myWindowY;
        private float myWindowWidth;
        private float myWindowHeight;
        private AlignmentHolder myAlignmentHolder;
        /// <summary>
        /// Set while getAlignmentHolder writes the object's current values into the calc vars, so
        /// the listeners do not move or resize the object in response.
        /// </summary>
        private bool myIsReadingAlignment;
        private readonly List<LayoutDelegate> myLayouts = new List<LayoutDelegate>();
        private readonly List<LayoutDelegate> myTailLayouts = new List<LayoutDelegate>();
        private Color myGizmosColor;
        private bool myIsDrawingGizmos;

        /// <summary>Its window is left out when its parent's window fits the children.</summary>
        public bool IgnoredChildForResize { get; set; }

        /// <summary>Its window fits its children (those it has) each time it is laid out.</summary>
        public bool NeedRepack { get; set; }

        /// <summary>The window's left edge, from the object's position.</summary>
        public virtual float getWindowX()
        {
            return myWindowX;
        }

        public virtual void setWindowX(float x)
        {
            myWindowX = x;
        }

        /// <summary>The window's top edge, downwards from the object's position.</summary>
        public virtual float getWindowY()
        {
            return myWindowY;
        }

        public virtual void setWindowY(float y)
        {
            myWindowY = y;
        }

        public virtual float getWindowWidth()
        {
            return myWindowWidth;
        }

        public virtual void setWindowWidth(float width)
        {
            myWindowWidth = width;
        }

        public virtual float getWindowHeight()
        {
            return myWindowHeight;
        }

        public virtual void setWindowHeight(float height)
        {
            myWindowHeight = height;
        }

        /// <summary>
        ///     The object's window as calc vars: the absolute (world) x of its left edge, y of its top edge, width
        ///     and height, read from the object now; setting them moves or sizes the object.
        /// </summary>
        public AlignmentHolder getAlignmentHolder()
        {
            // The holder and its write-back listeners are made once. A new absolute x moves the
            // object so that its left edge lands there: for example, with a window x of -50, a
            // value of 100 puts the object at x 150. Width and height only resize the window and
            // never move the object.
            if (myAlignmentHolder == null)
            {
                myAlignmentHolder = new AlignmentHolder();
                myAlignmentHolder.getAbsoluteX().addValueListener((calcVar, oldValue, newValue) =>
                {
                    if (!myIsReadingAlignment)
                    {
                        moveTo(new Vector3(newValue - getWindowX(), transform.position.y, transform.position.z));
                    }
                });
                myAlignmentHolder.getAbsoluteY().addValueListener((calcVar, oldValue, newValue) =>
                {
                    if (!myIsReadingAlignment)
                    {
                        moveTo(new Vector3(transform.position.x, newValue + getWindowY(), transform.position.z));
                    }
                });
                myAlignmentHolder.getWidthCalcVar().addValueListener((calcVar, oldValue, newValue) =>
                {
                    if (!myIsReadingAlignment)
                    {
                        setWindowWidth(newValue);
                    }
                });
                myAlignmentHolder.getHeightCalcVar().addValueListener((calcVar, oldValue, newValue) =>
                {
                    if (!myIsReadingAlignment)
                    {
                        setWindowHeight(newValue);
                    }
                });
            }
            // Every call re-reads world values from the object, so the holder is current whenever
            // it is fetched.
            myIsReadingAlignment = true;
            Vector3 position = transform.position;
            myAlignmentHolder.getAbsoluteX().setValue(position.x + getWindowX());
            myAlignmentHolder.getAbsoluteY().setValue(position.y - getWindowY());
            myAlignmentHolder.getWidthCalcVar().setValue(getWindowWidth());
            myAlignmentHolder.getHeightCalcVar().setValue(getWindowHeight());
            myIsReadingAlignment = false;
            return myAlignmentHolder;
        }

        private void moveTo(Vector3 position)
        {
            // Sets the world position, then gives the transform data the resulting local position
            // so the two stay in step.
            transform.position = position;
            if (myTransformData != null)
            {
                myTransformData.SetPosition(transform.localPosition);
            }
        }

        /// <summary>
        ///     Makes the object's calc vars (its alignment holder) afresh, dropping the rules that tied them to others;
        ///     with a calc parent, they are read again whenever the parent's are placed, so they follow it.
        /// </summary>
        public void setCalcVars(BaseObject calcParent)
        {
            // Fetching the holder refreshes its values before its old rules are dropped.
            AlignmentHolder holder = getAlignmentHolder();
            holder.removeAlignmentRules();
            if (calcParent == null)
            {
                return;
            }
            AlignmentHolder parentHolder = calcParent.getAlignmentHolder();
            // The rule functions read this object's own world position, not the parent's values;
            // the parent's x and y only trigger them. Because the child's transform moves with its
            // parent, the re-read follows the parent. The write-back listener then moves the
            // object to the position it already has, so only the calc var changes.
            var followX = new CalcRule(Str.create(name + ".x"), holder.getAbsoluteX());
            followX.delegateCalcFunction = () => transform.position.x + getWindowX();
            followX.addSourceValue(parentHolder.getAbsoluteX(), false);
            followX.addSourceValue(parentHolder.getAbsoluteY(), false);
            holder.addAlignmentRule(parentHolder, followX);
            var followY = new CalcRule(Str.create(name + ".y"), holder.getAbsoluteY());
            followY.delegateCalcFunction = () => transform.position.y - getWindowY();
            followY.addSourceValue(parentHolder.getAbsoluteX(), false);
            followY.addSourceValue(parentHolder.getAbsoluteY(), false);
            holder.addAlignmentRule(parentHolder, followY);
        }

        /// <summary>A layout run each time the object is laid out, before its window fits its children.</summary>
        public void addLayout(LayoutDelegate layout)
        {
            myLayouts.Add(layout);
        }

        /// <summary>A layout run last, once the object's window has its size (the background that takes it...).</summary>
        public void addTailLayout(LayoutDelegate layout)
        {
            myTailLayouts.Add(layout);
        }

        /// <summary>
        ///     Lays the object out: its children first, then its layouts between fits of its window to its children
        ///     (when it repacks), then its tail layouts.
        /// </summary>
        public virtual void layout()
        {
            // Children are laid out first so their windows are final before the fit. myChildren is
            // iterated directly, so no layout may add or remove this object's children during the
            // call.
            foreach (BaseObject child in myChildren)
            {
                child.layout();
            }
            // The first fit gives the layouts the size the children need. The second takes in any
            // children the layouts moved, so the tail layouts see the final size.
            fitToChildren();
            for (int i = 0; i < myLayouts.Count; i++)
            {
                myLayouts[i].apply();
            }
            fitToChildren();
            for (int i = 0; i < myTailLayouts.Count; i++)
            {
                myTailLayouts[i].apply();
            }
        }

        /// <summary>Stretches the window from its top-left corner to the right and bottom edges of the active children's.</summary>
        private void fitToChildren()
        {
            // Works in this object's local space, with y downward. It skips children whose own
            // active flag is off or that are ignored for resize, and changes the size only when
            // repacking and when at least one child counted. For example, with an own window at 0,
            // 0 and one child at (10, -5) with a window at 0, 0 of size 30 by 20, right is 40 and
            // bottom is -25, so the window becomes 40 by 25.
            float right = float.MinValue;
            float bottom = float.MaxValue;
            foreach (BaseObject child in myChildren)
            {
                if (child.isActive() && !child.IgnoredChildForResize)
                {
                    Vector3 position = child.transform.localPosition;
                    right = Mathf.Max(right, position.x + child.getWindowX() + child.getWindowWidth());
                    bottom = Mathf.Min(bottom, position.y - child.getWindowY() - child.getWindowHeight());
                }
            }
            if (NeedRepack && right != float.MinValue)
            {
                // The left and top edges stay where they are; the sizes are clamped at 0.
                setWindowWidth(Mathf.Max(0f, right - getWindowX()));
                setWindowHeight(Mathf.Max(0f, -getWindowY() - bottom));
            }
        }

        /// <summary>Outlines the object's window in that colour in the scene view.</summary>
        public void drawGizmos(Color color)
        {
            // Only sets what OnDrawGizmos draws; there is no call to stop it.
            myGizmosColor = color;
            myIsDrawingGizmos = true;
        }

        private void OnDrawGizmos()
        {
            if (!myIsDrawingGizmos)
            {
                return;
            }
            Gizmos.color = myGizmosColor;
            // The corners are computed in world space from the window offsets, with y downward,
            // and ignore rotation and scale.
            Vector3 topLeft = transform.position + new Vector3(getWindowX(), -getWindowY(), 0f);
            Vector3 topRight = topLeft + new Vector3(getWindowWidth(), 0f, 0f);
            Vector3 bottomLeft = topLeft - new Vector3(0f, getWindowHeight(), 0f);
            Vector3 bottomRight = topRight - new Vector3(0f, getWindowHeight(), 0f);
            Gizmos.DrawLine(topLeft, topRight);
            Gizmos.DrawLine(topRight, bottomRight);
            Gizmos.DrawLine(bottomRight, bottomLeft);
            Gizmos.DrawLine(bottomLeft, topLeft);
        }

        #endregion

        #region colliders and mouse

        public virtual Collider getCollider()
        {
            return myCollider;
        }

        /// <summary>Gives the object a collider (the given one, or one from its mesh) and makes it hoverable.</summary>
        public void addCollider(Collider collider = null)
        {
            // With no collider given, it reuses the object's MeshCollider or adds one. It also
            // registers the object for updates and makes the collider its hover collider without
            // an alpha renderer, replacing any earlier hover collider.
            if (collider == null)
            {
                collider = GetComponent<MeshCollider>();
                if (collider == null)
                {
                    collider = gameObject.AddComponent<MeshCollider>();
                }
            }
            myCollider = collider;
            updateCollider();
            registerForUpdates();
            registerHoverCollider(collider);
        }

        /// <summary>Takes the object's collider away (it is no longer hovered or clicked).</summary>
        public void removeCollider()
        {
            if (myCollider != null)
            {
                // Clears the hover registration only when the hover collider is this same
                // collider. The collider component goes away at the end of the frame.
                if (myHoverCollider == myCollider)
                {
                    clearHoverCollider();
                }
                Object.Destroy(myCollider);
                myCollider = null;
            }
        }

        /// <summary>Fits the collider to what the object draws now.</summary>
        public virtual void updateCollider()
        {
            // Only a MeshCollider is refitted, by giving it the current shared mesh; other
            // collider types are left as they are.
            MeshCollider meshCollider = myCollider as MeshCollider;
            MeshFilter meshFilter = GetComponent<MeshFilter>();
            if (meshCollider != null && meshFilter != null)
            {
                meshCollider.sharedMesh = meshFilter.sharedMesh;
            }
        }

        /// <summary>The collider that hovers and clicks this object; alpha is tested against the renderer when given.</summary>
        public void registerHoverCollider(Collider collider, Renderer alphaRenderer = null)
        {
            // Clearing first removes the old map entry and sends a hover leave if the object was
            // hovered. When another object registered the same collider, the last one to register
            // owns it. A null collider leaves the object unhoverable.
            clearHoverCollider();
            myHoverCollider = collider;
            myHoverAlphaRenderer = alphaRenderer;
            if (collider != null)
            {
                myHoverColliders[collider] = this;
            }
        }

        public Collider getHoverCollider()
        {
            return myHoverCollider;
        }

        /// <summary>The object whose hover collider this is, if any.</summary>
        public static BaseObject getHoverColliderObject(Collider collider)
        {
            BaseObject owner;
            return collider != null && myHoverColliders.TryGetValue(collider, out owner) ? owner : null;
        }

        public void clearHoverCollider()
        {
            // hoverLeave runs here, but myHovered stays until the next processMouse. The cleared
            // flag keeps processMouse from sending a second leave.
            if (myHoverCollider != null)
            {
                myHoverColliders.Remove(myHoverCollider);
                myHoverCollider = null;
            }
            if (myIsMouseHovered)
            {
                hoverLeave();
            }
        }

        public virtual bool testAlphaForHit(RaycastHit hit)
        {
            // An alpha renderer given at registration takes precedence. Without one, the alpha is
            // tested only when the renderer holder asks for it, and otherwise every hit counts.
            if (myHoverAlphaRenderer != null)
            {
                return testAlphaForHit(hit, myHoverAlphaRenderer);
            }
            return rendererHolder == null || !rendererHolder.useAlphaWithCollider || rendererHolder.testAlphaForHit(hit);
        }

        /// <summary>Whether the renderer's texture is visible (not transparent) at the hit point.</summary>
        public static bool testAlphaForHit(RaycastHit hit, Renderer renderer)
        {
            // A missing or non-Texture2D main texture counts as a hit. GetPixel needs a readable
            // texture, and the ray's texture coordinate is meaningful only for MeshCollider hits.
            Texture2D texture = renderer != null && renderer.sharedMaterial != null ? renderer.sharedMaterial.mainTexture as Texture2D : null;
            if (texture == null)
            {
                return true;
            }
            Vector2 uv = hit.textureCoord;
            // The UV is scaled to pixels and truncated, and a pixel counts only when its alpha is
            // above 0.01. For example, a UV of (0.5, 0.25) on a 128 by 64 texture reads pixel (64,
            // 16).
            return texture.GetPixel((int)(uv.x * texture.width), (int)(uv.y * texture.height)).a > 0.01f;
        }

        public virtual void addOnHoverEnterDelegate(ActionCallback callback)
        {
            // Hover callbacks combine, so several listeners can be added and removed one by one.
            myHoverEnterDelegate += callback;
        }

        public void removeOnHoverEnterDelegate(ActionCallback callback)
        {
            myHoverEnterDelegate -= callback;
        }

        public void addOnHoverLeaveDelegate(ActionCallback callback)
        {
            myHoverLeaveDelegate += callback;
        }

        public void removeOnHoverLeaveDelegate(ActionCallback callback)
        {
            myHoverLeaveDelegate -= callback;
        }

        /// <summary>Told when the mouse ray starts hitting the object's hover collider, even under another object.</summary>
        public void addOnRaycastEnterDelegate(ActionCallback callback)
        {
            myRaycastEnterDelegate += callback;
        }

        public void removeOnRaycastEnterDelegate(ActionCallback callback)
        {
            myRaycastEnterDelegate -= callback;
        }

        public void addOnRaycastLeaveDelegate(ActionCallback callback)
        {
            myRaycastLeaveDelegate += callback;
        }

        public void addLBClickListener(ActionCallback listener)
        {
            myLBClickDelegate += listener;
        }

        public void removeLBClickListener(ActionCallback listener)
        {
            myLBClickDelegate -= listener;
        }

        /// <summary>
        /// Replaces every left-click listener added before; addLBClickListener combines them
        /// instead.
        /// </summary>
        public void setLBClickListener(ActionCallback listener)
        {
            myLBClickDelegate = listener;
        }

        public void setRBClickListener(ActionCallback listener)
        {
            myRBClickDelegate = listener;
        }

        public void setDDListeners(ActionCallback onDragBegin, DragDropHelper.DragDelegate onDrag, ActionCallback onDragEnd)
        {
            // Drag begin, move and end are stored on DDHelper, whose Enabled flag, set by
            // enableDD, belongs to it.
            DDHelper.myStartDragDelegate = onDragBegin;
            DDHelper.myDragDelegate = onDrag;
            DDHelper.myStopDragDelegate = onDragEnd;
        }

        public void enableDD(bool isEnabled)
        {
            DDHelper.Enabled = isEnabled;
        }

        /// <summary>The object under the mouse now, if any.</summary>
        public static BaseObject getHoveredObject()
        {
            return myHovered;
        }

        /// <summary>The object being dragged with the mouse now, if any.</summary>
        public static BaseObject DraggedObject
        {
            get { return myDragged; }
        }

        public bool isMouseHovered()
        {
            return myIsMouseHovered;
        }

        /// <summary>Whether the mouse is over this object or one of its descendants.</summary>
        public bool isMouseHoveredDeeply()
        {
            // Follows the hovered object's parent chain, so it also holds while the mouse is over
            // any descendant.
            return myHovered != null && (myHovered == this || myHovered.isDescendantOf(this));
        }

        private void hoverEnter()
        {
            // The flag is set before the callbacks, so they already see the object as hovered.
            myIsMouseHovered = true;
            if (myHoverEnterDelegate != null)
            {
                myHoverEnterDelegate();
            }
        }

        private void hoverLeave()
        {
            myIsMouseHovered = false;
            if (myHoverLeaveDelegate != null)
            {
                myHoverLeaveDelegate();
            }
        }

        protected virtual void onMouseDown(bool isRButton = false)
        {
        }

        protected virtual void onMouseUp(bool isRButton = false)
        {
            // A click counts only when the mouse is still over the same object at release, so
            // releasing elsewhere cancels it. The left button runs the left-click listeners and
            // the right button the right-click one.
            if (myHovered != this)
            {
                return;
            }
            if (!isRButton && myLBClickDelegate != null)
            {
                myLBClickDelegate();
            }
            else if (isRButton && myRBClickDelegate != null)
            {
                myRBClickDelegate();
            }
        }

        /// <summary>The mouse moved by delta (screen) with the button held down on this object, now at mouse.</summary>
        protected virtual void onDrag(Vector3 delta, Vector3 mouse)
        {
            // Passes the world position, the screen delta and the mouse position to DDHelper.
            DDHelper.drag(transform.position, delta, mouse);
        }

        /// <summary>
        ///     One frame of mouse input: the nearest visible hover collider under the pointer gets hovered,
        ///     the buttons go down and up on it, and the object pressed is dragged while a button is held.
        /// </summary>
        public static void processMouse(Camera camera)
        {
            // Expects one call per frame. A camera of null counts as nothing under the mouse, so
            // every hovered or raycast object is left.
            Vector3 mouse = Input.mousePosition;
            BaseObject hovered = null;
            var raycasted = new HashSet<BaseObject>();
            if (camera != null)
            {
                // RaycastNonAlloc does not sort its hits and casts against all layers, so the loop
                // keeps the nearest distance itself.
                int count = Physics.RaycastNonAlloc(camera.ScreenPointToRay(mouse), myHits);
                float nearest = float.MaxValue;
                for (int i = 0; i < count; i++)
                {
                    // The raycast set takes every live registered object the ray hits, whether it
                    // is covered, blocked by a modal window or transparent at that point.
                    if (myHoverColliders.TryGetValue(myHits[i].collider, out BaseObject hit) && hit.isActiveDeeply())
                    {
                        raycasted.Add(hit);
                    }
                    // The hover candidate must also be reachable for events and opaque at the hit
                    // point. A transparent pixel therefore lets the hover pass to a farther object
                    // behind it.
                    if (myHits[i].distance < nearest && myHoverColliders.TryGetValue(myHits[i].collider, out BaseObject candidate)
                        && candidate.isActiveDeeply() && candidate.isAccessibleForEvents() && candidate.testAlphaForHit(myHits[i]))
                    {
                        hovered = candidate;
                        nearest = myHits[i].distance;
                    }
                }
            }

            // Leaves go out before enters, and both loops compare against the set of the previous
            // frame, which is replaced only after them.
            foreach (BaseObject left in myRaycasted)
            {
                if (!raycasted.Contains(left) && left.myRaycastLeaveDelegate != null)
                {
                    left.myRaycastLeaveDelegate();
                }
            }
            foreach (BaseObject entered in raycasted)
            {
                if (!myRaycasted.Contains(entered) && entered.myRaycastEnterDelegate != null)
                {
                    entered.myRaycastEnterDelegate();
                }
            }
            myRaycasted = raycasted;

            if (hovered != myHovered)
            {
                BaseObject left = myHovered;
                // myHovered changes before the callbacks, so getHoveredObject already reports the
                // new object inside them.
                myHovered = hovered;
                if (left != null && left.myIsMouseHovered)
                {
                    left.hoverLeave();
                }
                if (hovered != null)
                {
                    hovered.hoverEnter();
                }
            }

            // A drag step needs a pressed object whose own button is still held and a mouse that
            // moved since the last call; the delta is in screen pixels. The pressed object keeps
            // dragging after the pointer leaves it, and the frame a button goes down gives no
            // drag.
            if (myPressed != null && (Input.GetMouseButton(myPressedRight ? 1 : 0)) && mouse != myLastMouse)
            {
                myDragged = myPressed;
                myPressed.onDrag(mouse - myLastMouse, mouse);
            }
            // Left is button 0 and right is button 1. A press needs a hovered object, and a
            // release applies only to the button that made the current press.
            for (int button = 0; button < 2; button++)
            {
                if (Input.GetMouseButtonDown(button) && myHovered != null)
                {
                    myPressed = myHovered;
                    myPressedRight = button == 1;
                    myPressed.onMouseDown(myPressedRight);
                }
                if (Input.GetMouseButtonUp(button) && myPressed != null && myPressedRight == (button == 1))
                {
                    // The shared state is cleared before stopDrag and onMouseUp, so these
                    // callbacks see no pressed or dragged object.
                    BaseObject released = myPressed;
                    myPressed = null;
                    myDragged = null;
                    released.DDHelper.stopDrag();
                    released.onMouseUp(button == 1);
                }
            }
            // Updated every frame, even with no button held, so the first drag delta is measured
            // from the previous frame.
            myLastMouse = mouse;
        }

        /// <summary>Whether no modal window above this object's window takes the events.</summary>
        private bool isAccessibleForEvents()
        {
            // Asks the window manager; processMouse checks this before letting an object be
            // hovered.
            return GameContext.windowManager.isWindowAccessibleForEvents(this);
        }

        #endregion

        #region serialization

        /// <summary>Writes the object's class, name, transform data and serializable children.</summary>
        public virtual void serialize(JsonSerializer serializer)
        {
            // Type.ToString gives the full class name, which findType looks up again when the
            // description is read. The window offsets are not written. "active" appears only when
            // it is false, and the children array is made at the first serializable child, so an
            // object without one has no "children" key.
            serializer.add(KEY_CLASS, GetType().ToString());
            serializer.add(KEY_NAME, name);
            serializeTransformData(serializer);
            if (myWindowWidth != 0f || myWindowHeight != 0f)
            {
                serializer.add(KEY_WINDOW_WIDTH, myWindowWidth);
                serializer.add(KEY_WINDOW_HEIGHT, myWindowHeight);
            }
            if (!isActive())
            {
                serializer.add(KEY_ACTIVE, false);
            }
            JsonSerializer.Array children = null;
            foreach (BaseObject child in myChildren)
            {
                if (!myNotSerializedChildren.Contains(child))
                {
                    if (children == null)
                    {
                        children = serializer.addArray(KEY_CHILDREN, null);
                    }
                    child.serialize(children.addItem());
                }
            }
        }

        public virtual void unSerialize(JsonSerializer serializer)
        {
            _unSerializeImpl(serializer, true);
        }

        /// <summary>Reads what serialize writes, making the children of their classes; then onCreated when asked.</summary>
        protected virtual void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // The name keeps its current value when the key is missing. The window height is read
            // only when the width key is present, matching how serialize writes them as a pair.
            name = serializer.getString(KEY_NAME, name);
            unSerializeTransformData(serializer);
            if (serializer.hasKey(KEY_WINDOW_WIDTH))
            {
                setWindowWidth(serializer.getFloat(KEY_WINDOW_WIDTH));
                setWindowHeight(serializer.getFloat(KEY_WINDOW_HEIGHT));
            }
            JsonSerializer.Array children = serializer.getArray(KEY_CHILDREN);
            if (children != null)
            {
                for (int i = 0; i < children.size(); i++)
                {
                    JsonSerializer childSerializer = children.getItem(i);
                    // A child without a class is made as a DisplayObject. It is attached before it
                    // reads its description, so its parent is already set. Its own unSerialize
                    // then runs its onCreated, before this object's own onCreated. Children are
                    // appended to the existing list, so reading twice adds them twice.
                    Type childType = findType(childSerializer.getString(KEY_CLASS, typeof(DisplayObject).FullName));
                    BaseObject child = createObject<BaseObject>(childType, false);
                    addChild(child);
                    child.unSerialize(childSerializer);
                }
            }
            // Deactivation comes after the children exist, so they are made while the object is
            // still active.
            if (!serializer.getBool(KEY_ACTIVE, true))
            {
                setActive(false);
            }
            if (callOnCreate)
            {
                onCreated();
            }
        }

        private static Type findType(string className)
        {
            // Looks only in BaseObject's own assembly. An unknown class throws ParseException and
            // stops the read, keeping the children made up to that point.
            Type type = typeof(BaseObject).Assembly.GetType(className);
            if (type == null)
            {
                throw new ParseException("Unknown object class: " + className);
            }
            return type;
        }

        public void serializeTransformData(JsonSerializer serializer)
        {
            ObjectTransform transformData = TransformDataComponent;
            transformData.serialize(serializer);
            // z is written under its own key and only when it is not zero;
            // unSerializeTransformData reads it back with 0 as the default.
            if (transformData.z != 0f)
            {
                serializer.add(KEY_Z, transformData.z);
            }
        }

        public void unSerializeTransformData(JsonSerializer serializer)
        {
            ObjectTransform transformData = TransformDataComponent;
            transformData.unSerialize(serializer);
            transformData.z = serializer.getFloat(KEY_Z, 0f);
            // Applied after z is set, so the transform gets the position, scale, angle and depth
            // together.
            transformData.ApplyTransform();
        }

        #endregion
    }
}
