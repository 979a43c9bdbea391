/*
 * Keeps an ordered registry of entity systems and defines the systems that run per entity each
 * frame, plus the components they read. SystemManager stores one system per runtime type, re-sorts
 * the list by EXECUTE_ORDER after every add, and tells its listener about each add and removal.
 * GroupSystem subclasses get their entity collection from the engine in Activate and walk it in
 * update, calling ProcessEntity once per entity. DotComponent pairs per-entity dot lists with
 * static registries of global and local dots that are loaded from, and saved back to, text files.
 */
namespace App {
    /// <summary>
    /// Holds the active systems twice: in an ordered list for iteration and in a map keyed by
    /// runtime type for lookup. Both collections must change together, so all changes go through
    /// AddSystem and RemoveSystem.
    /// </summary>
    public class SystemManager {
        private ISceneEventHandler myListener;
        private SystemManager.ExecuteOrderComparer mySystemComparator = new SystemManager.ExecuteOrderComparer();
        /// <summary>
        /// Kept sorted ascending by EXECUTE_ORDER; AddSystem re-sorts it after each insertion.
        /// </summary>
        private global::Collections.ActionList<IEntitySystem> mySystems = new global::Collections.ActionList<IEntitySystem>(16);
        /// <summary>
        /// One entry per concrete runtime type, so registering a second instance of a type replaces
        /// the first rather than adding beside it.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Type, IEntitySystem> mySystemsByClass = new System.Collections.Generic.Dictionary<System.Type, IEntitySystem>();
        public SystemManager(ISceneEventHandler listener) {
            myListener = listener;
        }
        /// <summary>
        /// Lookup uses the argument's runtime type, not TSystem. Any system already stored under
        /// that type is removed first, with its cleared signal, so the dictionary Add below does
        /// not meet the same key twice. The listener is signalled only after the list has been
        /// re-sorted.
        /// </summary>
        public IEntitySystem AddSystem<TSystem>(IEntitySystem system) where TSystem : IEntitySystem {
            System.Type systemType = system.GetType();
            IEntitySystem existing = this.GetSystemOfType<TSystem>(systemType);
            if (existing != null) {
                this.RemoveSystem(existing);
            }
            mySystems.add(system);
            mySystemsByClass.Add(systemType, system);
            // Sorting happens on every add. A system therefore lands in its EXECUTE_ORDER position
            // no matter what order systems are registered in.
            mySystems.sort(mySystemComparator);
            myListener.OnSignal(system);
            return system;
        }
        /// <summary>
        /// Only a system that was actually in the list is dropped from the type map and reported to
        /// the listener. Removing an unknown system does nothing.
        /// </summary>
        public void RemoveSystem(IEntitySystem system) {
            if (mySystems.remove(system)) {
                mySystemsByClass.Remove(system.GetType());
                myListener.OnSignalCleared(system);
            }
        }
        /// <summary>
        /// Returns null when nothing is registered under the type: TryGetValue leaves the out
        /// variable null, and the cast keeps it null.
        /// </summary>
        public TSystem GetSystemOfType<TSystem>(System.Type type) where TSystem : IEntitySystem {
            IEntitySystem system;
            mySystemsByClass.TryGetValue(type, out system);
            return (TSystem)system;
        }
        /// <summary>
        /// The live list is returned, not a snapshot, so callers see later adds, removals and
        /// re-sorts.
        /// </summary>
        public global::Collections.ActionList<IEntitySystem> GetSystems() {
            return mySystems;
        }
        /// <summary>
        /// Orders systems ascending by EXECUTE_ORDER. For example, 0 against 5 gives -1, 5 against
        /// 0 gives 1, and 3 against 3 gives 0, so lower values run first.
        /// </summary>
        public class ExecuteOrderComparer : System.Collections.Generic.IComparer<IEntitySystem> {
            public int Compare(IEntitySystem first, IEntitySystem second) {
                if (first.EXECUTE_ORDER <= second.EXECUTE_ORDER) {
                    if (first.EXECUTE_ORDER != second.EXECUTE_ORDER) {
                        return -1;
                    }
                    return 0;
                }
                return 1;
            }
        }
    }
}
namespace EditorEvents {
    /// <summary>
    /// Wraps an inner entity and forwards every overridden query and lifecycle call to it. The
    /// wrapper and the inner entity share one id and point at each other.
    /// </summary>
    public class ForwardingEntity : global::App.Entity {
        private readonly global::App.Entity myEntity;
        /// <summary>
        /// The same id is written to both the wrapper and the inner entity so that lookups by id
        /// agree. The inner entity is refreshed before the two are linked as inner and outer.
        /// </summary>
        public ForwardingEntity(global::App.Entity entity, long id) : base(id) {
            myEntity = entity;
            base.setId(id);
            myEntity.setId(id);
            myEntity.Refresh();
            this.setInner(myEntity);
            myEntity.setOuter(this);
        }
        public override global::App.Entity GetEntity() {
            return myEntity;
        }
        public override void Refresh() {
            myEntity.Refresh();
        }
        public override int GetIndex() {
            return myEntity.GetIndex();
        }
        public override global::App.Entity WithComponent(ComponentKey component) {
            return myEntity.WithComponent(component);
        }
        public override ComponentKey GetComponent(ComponentKey component) {
            return myEntity.GetComponent(component);
        }
        public override ComponentKey GetComponentByType(System.Type type) {
            return myEntity.GetComponentByType(type);
        }
        public override void Release() {
            myEntity.Release();
        }
        public override bool HasComponentType(System.Type type) {
            return myEntity.HasComponentType(type);
        }
        public override bool HasFlag(global::App.ComponentRegistry registry) {
            return myEntity.HasFlag(registry);
        }
        public override bool HasIndex(int index) {
            return myEntity.HasIndex(index);
        }
        public override ni.utils.bits.Bits GetBits() {
            return myEntity.GetBits();
        }
        public override ni.utils.bits.Bits GetMask() {
            return myEntity.GetMask();
        }
    }
}
namespace Editor {
    /// <summary>
    /// Calls think on each entity's brain, but only while a level is loaded; outside a level the
    /// per-entity loop does not run at all.
    /// </summary>
    public class BrainSystem : global::EditorEvents.GroupSystem {
        public BrainSystem() : base(global::Tweening.GameContext.entityEngine.createFilter(new System.Type[]{typeof(BrainComponent)}).build(), 0) {
        }
        public override void update(float deltaTime) {
            if (ni.game.based.LevelManager.InLevel) {
                base.update(deltaTime);
            }
        }
        protected override void ProcessEntity(global::App.Entity entity, float deltaTime) {
            // Requires BrainComponent.myBrain to be set: Reset sets it to null, and this call
            // dereferences it.
            entity.GetComponent<BrainComponent>(BrainComponent.index).myBrain.think();
        }
    }
    /// <summary>
    /// Advances each entity's animation component using two time steps read from GameTime, not the
    /// deltaTime passed to update.
    /// </summary>
    public class AnimationSystem : global::EditorEvents.GroupSystem {
        private float myDeltaTime;
        private float myDeltaTimeForGameplay;
        public AnimationSystem() : base(global::Tweening.GameContext.entityEngine.createFilter(new System.Type[]{typeof(AnimationComponent)}).build(), 0) {
        }
        /// <summary>
        /// Both time values are read once per frame and stored in fields, so every entity processed
        /// in this pass gets the same pair.
        /// </summary>
        public override void update(float deltaTime) {
            myDeltaTime = global::Tweening.GameTime.DeltaTime();
            myDeltaTimeForGameplay = global::Tweening.GameTime.GameplayDeltaTime();
            base.update(deltaTime);
        }
        protected override void ProcessEntity(global::App.Entity entity, float deltaTime) {
            entity.GetComponent<AnimationComponent>(AnimationComponent.index).update(myDeltaTime, myDeltaTimeForGameplay);
        }
    }
}
namespace EditorEvents {
    /// <summary>
    /// Base for systems that act on each entity of one filter group. Activate must run before
    /// update, because update reads myEntities and Deactivate sets it back to null.
    /// </summary>
    public abstract class GroupSystem : global::App.IEntitySystem {
        private readonly global::App.Group myGroup;
        protected global::Collections.IGenericIndexed<global::App.Entity> myEntities;
        protected abstract void ProcessEntity(global::App.Entity entity, float deltaTime);
        protected GroupSystem(global::App.Group group, int executeOrder = 0) : base(executeOrder) {
            myGroup = group;
        }
        public override void Activate(global::App.EntityEngine engine) {
            myEntities = engine.getEntities(myGroup);
        }
        public override void Deactivate(global::App.EntityEngine engine) {
            myEntities = null;
        }
        /// <summary>
        /// The count is taken first and the loop runs from the last index down to zero. update also
        /// relies on the engine's collection being an ActionList, because of the cast.
        /// </summary>
        public override void update(float deltaTime) {
            int count = myEntities.size();
            global::App.Entity[] entities = ((global::Collections.ActionList<global::App.Entity>)myEntities).toArray();
            for (int i = count - 1; i >= 0; i--) {
                this.ProcessEntity(entities[i], deltaTime);
            }
        }
        public global::Collections.IGenericIndexed<global::App.Entity> GetEntities() {
            return myEntities;
        }
        public global::App.Group GetGroup() {
            return myGroup;
        }
    }
}
namespace Editor {
    /// <summary>
    /// Moves entities along a list of checkpoints at a speed supplied by ValueProviderComponent. It
    /// advances past checkpoints already within reach, stops when the list runs out or the at-place
    /// check passes, and keeps orientation and layer in step with the target.
    /// </summary>
    public class CheckpointFollowSystem : global::EditorEvents.GroupSystem {
        public CheckpointFollowSystem() : base(global::Tweening.GameContext.entityEngine.createFilter(new System.Type[]{typeof(PathFollowerComponent), typeof(ObjectTransform), typeof(ValueProviderComponent), typeof(GameplayTimeComponent)}).build(), 0) {
        }
        protected override void ProcessEntity(global::App.Entity entity, float deltaTime) {
            // Entities flagged for gameplay time ignore the frame deltaTime and use GameTime's
            // gameplay step instead.
            if (entity.GetComponent<GameplayTimeComponent>(GameplayTimeComponent.index).gameplayTime) {
                deltaTime = global::Tweening.GameTime.GameplayDeltaTime();
            }
            PathFollowerComponent follower = entity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
            if (follower.isFollowing) {
                System.Collections.Generic.List<UnityEngine.Vector3> checkpoints = follower.myCheckpoints;
                int current = follower.myCurrentCheckpoint;
                // The finish check runs before any movement. Once myCurrentCheckpoint has moved
                // past the end, or myAtPlace returns true, following stops and onFinish fires
                // once, because isFollowing is now false.
                if (current >= checkpoints.Count || follower.myAtPlace != null && follower.myAtPlace.Invoke()) {
                    follower.isFollowing = false;
                    if (follower.onFinish != null) {
                        follower.onFinish.Invoke();
                    }
                    return;
                }
                ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                UnityEngine.Vector2 position = objectTransform.GetPosition2D();
                // The speed is scaled by deltaTime times 60 and capped at 0.25 units per frame.
                // For example, a value of 0.1 at deltaTime 1/60 gives a step of 0.1, while a value
                // of 30 at the same deltaTime gives 30, which is capped to 0.25.
                float step = entity.GetComponent<ValueProviderComponent>(ValueProviderComponent.index).getValue.Invoke() * deltaTime * 60f;
                if (step > 0.25f) {
                    step = 0.25f;
                }
                // The reach threshold compares squared lengths with the vector (step, step), whose
                // squared length is 2·step². A checkpoint counts as reached when it lies within
                // step·√2. With step 0.1, that means within about 0.141 units.
                UnityEngine.Vector2 stepVector = UnityEngine.Vector2.one * step;
                bool found = false;
                // Skips each checkpoint already within reach and stops at the first one beyond it.
                // current is written back whether or not one was found, so reached checkpoints are
                // never revisited.
                for (; current < checkpoints.Count; current++) {
                    UnityEngine.Vector2 point = checkpoints[current];
                    UnityEngine.Vector2 offset = new UnityEngine.Vector2(point.x - position.x, point.y - position.y);
                    if (offset.sqrMagnitude > stepVector.sqrMagnitude) {
                        found = true;
                        break;
                    }
                }
                follower.myCurrentCheckpoint = current;
                if (found) {
                    // The checkpoint's z holds a layer number rather than a depth. Only x and y
                    // are used for movement.
                    UnityEngine.Vector3 target = checkpoints[current];
                    UnityEngine.Vector2 direction = new UnityEngine.Vector2(target.x - position.x, target.y - position.y);
                    UnityEngine.Vector2 move = direction.normalized * step;
                    OrientationComponent orientation = entity.GetComponent<OrientationComponent>(OrientationComponent.index);
                    if (orientation != null) {
                        // The orientation angle is computed with y doubled, which gives the
                        // isometric facing. The plain direction is used for the non-isometric
                        // orientation.
                        UnityEngine.Vector2 isometricDirection = new UnityEngine.Vector2(target.x - position.x, (target.y - position.y) * 2f);
                        orientation.myIsometricOrientation = ni.ai.steering.SteeringVelocityUtils.vectorToOrientation((UnityEngine.Vector3)isometricDirection);
                        // A zero step gives a zero move vector, so the unit direction is used
                        // instead to keep a valid facing while standing still.
                        if (ni.utils.math.NIMathUtils.equal(step, 0f)) {
                            orientation.SetOrientationFromVector((UnityEngine.Vector3)direction.normalized, true);
                        } else {
                            orientation.SetOrientationFromVector((UnityEngine.Vector3)move, true);
                        }
                    }
                    objectTransform.x = position.x + move.x;
                    objectTransform.y = position.y + move.y;
                    objectTransform.SetLayer((int)target.z);
                    return;
                }
                // Reached only when every remaining checkpoint was within reach. The entity snaps
                // to the last checkpoint. current now equals Count, so the next frame runs the
                // finish branch.
                UnityEngine.Vector3 last = checkpoints[checkpoints.Count - 1];
                objectTransform.x = last.x;
                objectTransform.y = last.y;
                objectTransform.SetLayer((int)last.z);
            }
        }
    }
    /// <summary>
    /// Runs its group pass once and then calls setProcessing(false) after every update.
    /// </summary>
    public abstract class StoppableSystem : global::EditorEvents.GroupSystem {
        protected StoppableSystem(global::App.Group group, int executeOrder = 0) : base(group, executeOrder) {
        }
        public override void update(float deltaTime) {
            base.update(deltaTime);
            this.setProcessing(false);
        }
    }
    /// <summary>
    /// Chooses which camera the mesh animator renders from, based on the entity's orientation.
    /// Isometric orientations get a dead zone so the camera does not flip back and forth near a
    /// boundary.
    /// </summary>
    public class CameraOrientationSystem : global::EditorEvents.GroupSystem {
        /// <summary>
        /// Half-width of the dead zone in orientation units. If the current camera matches the
        /// index at the angle plus or minus this amount, it is kept.
        /// </summary>
        private const float GAP_ANGLE = 0.05f;
        public CameraOrientationSystem() : base(global::Tweening.GameContext.entityEngine.createFilter(new System.Type[]{typeof(OrientationComponent), typeof(MeshAnimationComponent)}).build(), 0) {
        }
        protected override void ProcessEntity(global::App.Entity entity, float deltaTime) {
            MeshAnimationComponent meshAnimation = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            // Only auto-updating meshes with an animator that is active deeply are handled. The
            // others keep whatever camera they already have.
            if (meshAnimation.AutoUpdate) {
                ni.animation.mesh.MeshAnimator animator = meshAnimation.Animator();
                if (animator != null && animator.isActiveDeeply()) {
                    OrientationComponent orientation = entity.GetComponent<OrientationComponent>(OrientationComponent.index);
                    if (orientation != null) {
                        int camerasCount = animator.getCamerasCount();
                        int cameraIndex;
                        if (orientation.myIsIsometricOrientation) {
                            cameraIndex = OrientationComponent.ToIndex(orientation.myIsometricOrientation, camerasCount);
                            int currentIndex = animator.getCameraIndex();
                            // Three checks make up the dead zone. If the current camera equals the
                            // index for the exact angle, or for the angle plus or minus GAP_ANGLE,
                            // nothing changes. Only an orientation clearly inside another camera's
                            // range triggers a switch.
                            if (currentIndex == cameraIndex) {
                                return;
                            }
                            int upperIndex = OrientationComponent.ToIndex(orientation.myIsometricOrientation + GAP_ANGLE, camerasCount);
                            if (currentIndex == upperIndex) {
                                return;
                            }
                            int lowerIndex = OrientationComponent.ToIndex(orientation.myIsometricOrientation - GAP_ANGLE, camerasCount);
                            if (currentIndex == lowerIndex) {
                                return;
                            }
                        } else {
                            // Non-isometric orientations have no dead zone; the index from
                            // GetIndex is applied every frame.
                            cameraIndex = orientation.GetIndex(camerasCount);
                        }
                        animator.setCameraIndex(cameraIndex);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Matches every entity with a NameComponent and does nothing with each one.
    /// </summary>
    public class PlaceholderSystem : global::EditorEvents.GroupSystem {
        public PlaceholderSystem() : base(global::Tweening.GameContext.entityEngine.createFilter(new System.Type[]{typeof(NameComponent)}).build(), 0) {
        }
        protected override void ProcessEntity(global::App.Entity entity, float deltaTime) {
        }
    }
    public class PositionUpdateSystem : global::EditorEvents.GroupSystem {
        public PositionUpdateSystem() : base(global::Tweening.GameContext.entityEngine.createFilter(new System.Type[]{typeof(ObjectTransform)}).build(), 0) {
        }
        /// <summary>
        /// Applies the transform of each auto-updating ObjectTransform.
        /// </summary>
        protected override void ProcessEntity(global::App.Entity entity, float deltaTime) {
            ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (objectTransform.AutoUpdate) {
                // An exception from one entity is registered and logged with that entity's name,
                // and the loop goes on to the next entity instead of aborting the whole pass.
                try {
                    objectTransform.ApplyTransform();
                } catch (System.Exception exception) {
                    global::Tweening.GameContext.errorManager.registerException(exception, "");
                    // The logger may be absent, so the message is written only when one is
                    // returned.
                    global::Tweening.Logger logger = global::Tweening.GameContext.getLogger(null);
                    if (logger != null) {
                        logger.log("Error in positionComponent._system_setUpdateTransform() with entity " + ni.utils.EntityUtils.getEntityNameForLog(entity) + ": " + exception);
                    }
                }
            }
        }
    }
    public class ObjectUpdateSystem : global::EditorEvents.GroupSystem {
        public ObjectUpdateSystem() : base(global::Tweening.GameContext.entityEngine.createFilter(new System.Type[]{typeof(ObjectReference)}).build(), 0) {
        }
        /// <summary>
        /// Calls the referenced object's _update only while the reference's update flag is set and
        /// the object is active deeply.
        /// </summary>
        protected override void ProcessEntity(global::App.Entity entity, float deltaTime) {
            ObjectReference reference = entity.GetComponent<ObjectReference>(ObjectReference.index);
            if (reference.myIsUpdate && reference.myBaseObject.isActiveDeeply()) {
                reference.myBaseObject._update();
            }
        }
    }
}
namespace App {
    /// <summary>
    /// Base for initialisers that configure a ForwardingEntity through apply.
    /// </summary>
    public abstract class EntityInitializer {
        public abstract void apply(global::EditorEvents.ForwardingEntity entity);
    }
}
namespace Editor {
    /// <summary>
    /// Per-entity key/value store. Reset empties it so a pooled component starts with no entries.
    /// </summary>
    public class BlackboardComponent : global::EditorEvents.ComponentKey {
        public override void Reset() {
            myBlackboard.clear();
        }
        public readonly global::Collections.KeyValueMap<ni.utils.str.Str, object> myBlackboard = new global::Collections.KeyValueMap<ni.utils.str.Str, object>();
        /// <summary>
        /// Each component type registers once, when its static fields are first initialised. The
        /// resulting index is what GetComponent calls take to fetch this type.
        /// </summary>
        public static readonly int index = global::App.ComponentMetaRegistry.Register(typeof(BlackboardComponent)).GetIndex();
    }
    public class BrainComponent : global::EditorEvents.ComponentKey {
        public ni.ai.b3.Blackboard myBrain;
        public override void Reset() {
            myBrain = null;
        }
        public static readonly int index = global::App.ComponentMetaRegistry.Register(typeof(BrainComponent)).GetIndex();
    }
    /// <summary>
    /// Links an entity to an updatable scene object and tracks playing, pause, stopping and
    /// serialisation flags. Stop and OnStopFinished together form an asynchronous stop handshake.
    /// </summary>
    public class AnimationComponent : global::EditorEvents.ComponentKey {
        private bool myPause;
        private global::App.ISceneUpdatable myObject;
        private bool myIsStopping;
        private bool myGameplayTime;
        private bool myStopAnimationOnLoad;
        private global::Audio.ActionCallback myEndOfAnimation;
        /// <summary>
        /// Must be called before CanPlay, Stop or update, since all of them dereference myObject,
        /// and Reset clears it to null.
        /// </summary>
        public void Bind(global::App.ISceneUpdatable obj, bool isUpdate) {
            myObject = obj;
            myIsUpdate = isUpdate;
        }
        public bool GetIsUpdate() {
            return myIsUpdate;
        }
        public void SetIsUpdate(bool value) {
            myIsUpdate = value;
        }
        public bool GetGameplayTime() {
            return myGameplayTime;
        }
        public void SetGameplayTime(bool value) {
            myGameplayTime = value;
        }
        public global::App.ISceneUpdatable GetObject() {
            return myObject;
        }
        public bool GetEnableAtRuntime() {
            return myEnableAtRuntime;
        }
        public void SetEnableAtRuntime(bool value) {
            myEnableAtRuntime = value;
        }
        public bool GetStopAnimationOnLoad() {
            return myStopAnimationOnLoad;
        }
        public void SetStopAnimationOnLoad(bool value) {
            myStopAnimationOnLoad = value;
        }
        /// <summary>
        /// True only when not paused, marked playing, and the bound object reports active. All
        /// three must hold.
        /// </summary>
        public bool CanPlay() {
            return !this.GetPause() && this.IsPlaying() && myObject.isActive();
        }
        public bool IsPlaying() {
            return myPlaying;
        }
        public bool IsStopping() {
            return myIsStopping;
        }
        public void StartPlaying() {
            this.SetPlaying(true);
        }
        /// <summary>
        /// A second call while a stop is pending returns at once, and its onEnd callback is
        /// dropped. Otherwise the callback is stored, and the object is asked to finalise, with
        /// OnStopFinished as the completion hook.
        /// </summary>
        public void Stop(global::Audio.ActionCallback onEnd = null, ni.animation.mesh.SequenceSwitchType switchType = ni.animation.mesh.SequenceSwitchType.Normal) {
            if (myIsStopping) {
                return;
            }
            myEndOfAnimation = onEnd;
            // When finalisation returns false, the component marks itself stopping and keeps
            // myPlaying true until OnStopFinished runs. When it returns true, neither flag is
            // changed here.
            if (!myObject._sys_stopFinalization(new global::Audio.ActionCallback(OnStopFinished), switchType)) {
                myIsStopping = true;
                myPlaying = true;
            }
        }
        /// <summary>
        /// Completion hook for Stop. It clears both flags before invoking the stored callback, so
        /// the callback sees a stopped component.
        /// </summary>
        private void OnStopFinished() {
            myIsStopping = false;
            myPlaying = false;
            if (myEndOfAnimation != null) {
                myEndOfAnimation.Invoke();
            }
        }
        public void SetPlaying(bool value) {
            myPlaying = value;
        }
        public bool GetPause() {
            return myPause;
        }
        public void SetPause(bool value) {
            myPause = value;
        }
        /// <summary>
        /// Clears only the stopping flag. myPlaying and any stored end callback are left as they
        /// are.
        /// </summary>
        public void CancelStopping() {
            myIsStopping = false;
        }
        /// <summary>
        /// Defaults match the field initialisers: updating, playing and enabled at runtime are on,
        /// and every other flag is off.
        /// </summary>
        public override void Reset() {
            myObject = null;
            myIsUpdate = true;
            myPause = false;
            myPlaying = true;
            myIsStopping = false;
            myGameplayTime = false;
            myEnableAtRuntime = true;
            myStopAnimationOnLoad = false;
        }
        /// <summary>
        /// Only values that differ from the defaults are written, so a component with default flags
        /// adds no keys.
        /// </summary>
        public override void serialize(ni.serialization.JsonSerializer json) {
            base.serialize(json);
            if (!this.GetEnableAtRuntime()) {
                json.@add("enableAtRuntime", false);
            }
            if (this.GetStopAnimationOnLoad()) {
                json.@add("stopAnimation", true);
            }
        }
        /// <summary>
        /// Missing keys fall back to the same defaults serialize omits. When stopAnimation is true,
        /// Stop runs immediately, so the object must already be bound at that point.
        /// </summary>
        public override void unSerialize(ni.serialization.JsonSerializer json) {
            base.unSerialize(json);
            this.SetEnableAtRuntime(json.getBool("enableAtRuntime", true));
            this.SetStopAnimationOnLoad(json.getBool("stopAnimation", false));
            if (this.GetStopAnimationOnLoad()) {
                this.Stop(null, ni.animation.mesh.SequenceSwitchType.Normal);
            }
        }
        /// <summary>
        /// Passes both time steps to the bound object, and only while updating is enabled and the
        /// object is active deeply.
        /// </summary>
        public void update(float deltaTime, float deltaTimeForGameplay) {
            if (myIsUpdate && myObject.isActiveDeeply()) {
                myObject.update(deltaTime, deltaTimeForGameplay);
            }
        }
        private bool myIsUpdate = true;
        private bool myPlaying = true;
        private bool myEnableAtRuntime = true;
        public static readonly int index = global::App.ComponentMetaRegistry.Register(typeof(AnimationComponent)).GetIndex();
    }
    /// <summary>
    /// Holds one entity's dots and a set of busy dot ids. Static members keep the shared registries
    /// of global dots (by id, by owner and in load order) and of local dots (by id), along with the
    /// dot type list, all filled by LoadConfig.
    /// </summary>
    public class DotComponent : global::EditorEvents.ComponentKey {
        public override void Reset() {
            myDots.clear();
            myBusyDots.Clear();
        }
        public global::Collections.IGenericIndexed<ni.game.spots.Dot> GetDots() {
            return myDots;
        }
        public override void OnRelease() {
        }
        public void RemoveBusyDot(long id) {
            myBusyDots.Remove(id);
        }
        public void AddBusyDot(long id) {
            myBusyDots.Add(id);
        }
        public bool IsBusyDot(long id) {
            return myBusyDots.Contains(id);
        }
        /// <summary>
        /// Matches data by reference identity, so equal text held in a different Str instance does
        /// not match. Dots at their default position are skipped.
        /// </summary>
        public ni.game.spots.Dot FindDotByData(ni.utils.str.Str data) {
            for (int i = 0; i < myDots.size(); i++) {
                if (ReferenceEquals(myDots.get(i).myData, data) && !myDots.get(i).isDefaultPosition) {
                    return myDots.get(i);
                }
            }
            return null;
        }
        public void AddDot(ni.game.spots.Dot dot) {
            myDots.add(dot);
        }
        /// <summary>
        /// Removing a dot that is also registered globally deletes the global entry and saves it as
        /// deleted. A local dot is also removed from the local registry and saved as deleted before
        /// the dot leaves this entity's list.
        /// </summary>
        public void RemoveDot(ni.game.spots.Dot dot) {
            if (HasGlobalDot(dot)) {
                RemoveGlobalDot(dot);
            }
            if (dot.myIsLocalDot) {
                RemoveLocalDot(dot);
            }
            myDots.remove(dot);
        }
        public System.Collections.Generic.List<ni.game.spots.Dot> CollectDots(System.Collections.Generic.List<ni.game.spots.Dot> result) {
            return this.GetDots().CopyTo(result);
        }
        public ni.game.spots.Dot FindDotById(long id) {
            for (int i = 0; i < myDots.size(); i++) {
                if (myDots.get(i).myId == id) {
                    return myDots.get(i);
                }
            }
            return null;
        }
        public static System.Collections.Generic.List<ni.utils.str.Str> GetDotTypes() {
            return DOT_TYPES;
        }
        /// <summary>
        /// Visits the global dots in load order and stops at the first one for which the predicate
        /// returns false.
        /// </summary>
        public static void ForEachGlobalDot(global::Audio.DotPredicate predicate) {
            for (int i = 0; i < myGlobalDots.size(); i++) {
                ni.game.spots.Dot dot = myGlobalDots.get(i);
                if (!predicate.Invoke(dot)) {
                    return;
                }
            }
        }
        /// <summary>
        /// AddGlobalDotsByOwner treats a null result as the owner having no dots.
        /// </summary>
        public static global::Collections.IGenericIndexed<ni.game.spots.Dot> GetGlobalDotsByOwner(ni.utils.str.Str owner) {
            return myGlobalDotsByOwner.get(owner);
        }
        /// <summary>
        /// Clears every static registry first, so a reload replaces the data instead of adding to
        /// it. Dot types come from one config file; the registry file then lists a path per dot,
        /// and each dot file is loaded in turn.
        /// </summary>
        public static void LoadConfig() {
            DOT_TYPES.Clear();
            myGlobalDots.clear();
            myGlobalDotsById.clear();
            myGlobalDotsByOwner.clear();
            myLocalDotsById.clear();
            ni.serialization.JsonSerializer json = ni.serialization.JsonSerializer.createFromTextFile(strConfigDotsConfig, false);
            if (json != null) {
                ni.serialization.JsonSerializer.Array types = json.getArray("dotTypes");
                for (int i = 0; i < types.size(); i++) {
                    ni.utils.str.Str type = types.getItem(i).getStr("type");
                    DOT_TYPES.Add(type);
                }
            }
            json = ni.serialization.JsonSerializer.createFromTextFile(strConfigDotsRegistry, false);
            if (json != null) {
                ni.serialization.JsonSerializer.Array allDots = json.getArray("allDots");
                for (int i = 0; i < allDots.size(); i++) {
                    ni.serialization.JsonSerializer dotJson = ni.serialization.JsonSerializer.createFromTextFile(allDots.getItem(i).getStr("path"), false);
                    // A missing dot file, or one flagged deleted, is skipped. The others are
                    // sorted into the local or global registry by their localDot flag.
                    if (dotJson != null && !dotJson.getBool("deleted", false)) {
                        long id = dotJson.getLong("id", 0L);
                        ni.game.spots.Dot dot = new ni.game.spots.Dot();
                        dot.myId = id;
                        dot.myData = dotJson.getStr("data");
                        dot.myOwner = dotJson.getStr("owner");
                        dot.myPosition = new UnityEngine.Vector3(dotJson.getFloat("x", 0f), dotJson.getFloat("y", 0f), dotJson.getFloat("z", 0f));
                        dot.myIsVisibleInEditor = dotJson.getBool("isVisibleInEditor", true);
                        dot.myIsLockMovingInEditor = dotJson.getBool("lockMovingInEditor", false);
                        // An absent angle defaults to 270. Serialisation and unSerialize use the
                        // same default.
                        dot.myAngle = dotJson.getInt("angle", 270);
                        dot.myIsLocalDot = dotJson.getBool("localDot", false);
                        if (dot.myIsLocalDot) {
                            RegisterLocalDot(dot);
                        } else {
                            RegisterGlobalDot(dot);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds the dot to the ordered list, the id map and its owner's list, creating the owner
        /// list the first time that owner appears.
        /// </summary>
        private static void RegisterGlobalDot(ni.game.spots.Dot dot) {
            myGlobalDots.add(dot);
            myGlobalDotsById.set(dot.myId, dot);
            global::Collections.ActionList<ni.game.spots.Dot> ownerDots = myGlobalDotsByOwner.get(dot.myOwner);
            if (ownerDots == null) {
                ownerDots = new global::Collections.ActionList<ni.game.spots.Dot>(8);
                myGlobalDotsByOwner.set(dot.myOwner, ownerDots);
            }
            ownerDots.add(dot);
        }
        private static void RegisterLocalDot(ni.game.spots.Dot dot) {
            myLocalDotsById.set(dot.myId, dot);
        }
        /// <summary>
        /// Writes one dot file, named after the dot's id, and then rebuilds the registry. Optional
        /// flags are written only when they differ from their load defaults.
        /// </summary>
        public static void SaveDot(ni.game.spots.Dot dot, bool deleted) {
            ni.serialization.JsonSerializer json = new ni.serialization.JsonSerializer();
            json.@add("id", dot.myId);
            json.@add("data", dot.myData.String);
            json.@add("owner", dot.myOwner.String);
            json.@add("lockMovingInEditor", dot.myIsLockMovingInEditor);
            if (dot.myIsLocalDot) {
                json.@add("localDot", true);
            }
            if (deleted) {
                json.@add("deleted", true);
            }
            if (!dot.myIsVisibleInEditor) {
                json.@add("isVisibleInEditor", false);
            }
            // When a registered global dot with this id has a different position or angle, the
            // registered values are saved instead of this dot's. For example, a dot at (1,2,0)
            // whose registered copy sits at (3,4,0) is saved as (3,4,0).
            if (IsDotModified(dot)) {
                ni.game.spots.Dot registered = GetGlobalDotById(dot.myId);
                json.@add("x", registered.myPosition.x);
                json.@add("y", registered.myPosition.y);
                json.@add("z", registered.myPosition.z);
                json.@add("angle", registered.myAngle);
            } else {
                json.@add("x", dot.myPosition.x);
                json.@add("y", dot.myPosition.y);
                json.@add("z", dot.myPosition.z);
                json.@add("angle", dot.myAngle);
            }
            global::App.TextFile file = new global::App.TextFile(dotsPath + dot.myId.ToString() + ".txt");
            file.WriteAll(json.serialize());
            SaveRegistry();
        }
        /// <summary>
        /// Rewrites the dot type list in the same dotTypes/type shape that LoadConfig reads.
        /// </summary>
        public static void SaveDotTypes() {
            ni.serialization.JsonSerializer json = new ni.serialization.JsonSerializer();
            ni.serialization.JsonSerializer.Array types = json.addArray("dotTypes", null);
            foreach (ni.utils.str.Str type in DOT_TYPES) {
                types.addItem().@add("type", type.String);
            }
            global::App.TextFile file = new global::App.TextFile("Assets/Resources/Common/Config/dotsConfig.txt");
            file.WriteAll(json.serialize());
        }
        /// <summary>
        /// False when no global dot has this id. Otherwise it is true only when the position or the
        /// angle differs from the registered copy.
        /// </summary>
        public static bool IsDotModified(ni.game.spots.Dot dot) {
            ni.game.spots.Dot registered = GetGlobalDotById(dot.myId);
            return registered != null && (dot.myPosition != registered.myPosition || !(dot.myAngle == registered.myAngle));
        }
        public static bool HasGlobalDot(ni.game.spots.Dot dot) {
            return GetGlobalDotById(dot.myId) != null;
        }
        public static ni.game.spots.Dot GetGlobalDotById(long id) {
            return myGlobalDotsById.get(id);
        }
        public static ni.game.spots.Dot GetLocalDotById(long id) {
            return myLocalDotsById.get(id);
        }
        /// <summary>
        /// A clone is registered, not the dot passed in, so later edits to the caller's dot do not
        /// reach the global registry until it is published again.
        /// </summary>
        public static void PublishDot(ni.game.spots.Dot dot) {
            ni.game.spots.Dot copy = dot.clone();
            copy.myIsLocalDot = false;
            RegisterGlobalDot(copy);
            SaveDot(copy, false);
        }
        public static void SaveLocalDot(ni.game.spots.Dot dot) {
            ni.game.spots.Dot copy = dot.clone();
            copy.myIsLocalDot = true;
            RegisterLocalDot(copy);
            SaveDot(copy, false);
        }
        /// <summary>
        /// Removes every entry with the dot's id, matching by id rather than reference. Each
        /// instance taken out of the ordered list is saved with the deleted flag, so the next
        /// LoadConfig skips it.
        /// </summary>
        public static void RemoveGlobalDot(ni.game.spots.Dot dot) {
            myGlobalDotsById.remove(dot.myId);
            global::Collections.ActionList<ni.game.spots.Dot> ownerDots = myGlobalDotsByOwner.get(dot.myOwner);
            if (ownerDots != null) {
                // Both loops run backwards so that removeAt does not shift entries that have not
                // yet been checked.
                for (int i = ownerDots.size() - 1; i >= 0; i--) {
                    if (ownerDots.get(i).myId == dot.myId) {
                        ownerDots.removeAt(i);
                    }
                }
            }
            for (int i = myGlobalDots.size() - 1; i >= 0; i--) {
                if (dot.myId == myGlobalDots.get(i).myId) {
                    SaveDot(myGlobalDots.removeAt(i), true);
                }
            }
        }
        /// <summary>
        /// The dot is saved as deleted only when its own localDot flag is set. The registry entry
        /// is removed either way.
        /// </summary>
        public static void RemoveLocalDot(ni.game.spots.Dot dot) {
            myLocalDotsById.remove(dot.myId);
            if (dot.myIsLocalDot) {
                SaveDot(dot, true);
            }
        }
        /// <summary>
        /// Replaces the target's dots for the given data with the source's, matched by Str
        /// reference. The same Dot instances then sit in both entities' lists. Null or empty data
        /// leaves both entities unchanged.
        /// </summary>
        public static void SyncDotsByData(global::App.Entity source, global::App.Entity target, ni.utils.str.Str data) {
            if (!ni.utils.str.Str.isNullOrEmpty(data)) {
                DotComponent sourceComponent = source.GetComponent<DotComponent>(index);
                global::Collections.ActionList<ni.game.spots.Dot> targetDots = target.GetComponent<DotComponent>(index).myDots;
                global::Collections.ActionList<ni.game.spots.Dot> sourceDots;
                for (int i = targetDots.size() - 1; i >= 0; i--) {
                    if (ReferenceEquals(targetDots.get(i).myData, data)) {
                        targetDots.removeAt(i);
                    }
                }
                sourceDots = sourceComponent.myDots;
                for (int i = 0; i < sourceDots.size(); i++) {
                    ni.game.spots.Dot dot = sourceDots.get(i);
                    if (ReferenceEquals(dot.myData, data)) {
                        targetDots.add(dot);
                    }
                }
            }
        }
        public ni.game.spots.Dot LookupDotByData(ni.utils.str.Str data) {
            global::Collections.IGenericIndexed<ni.game.spots.Dot> dots = this.GetDots();
            for (int i = 0; i < dots.size(); i++) {
                ni.game.spots.Dot dot = dots.get(i);
                if (ReferenceEquals(dot.myData, data) && !dot.isDefaultPosition) {
                    return dot;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns null when data is null or empty, or when the entity has no DotComponent.
        /// </summary>
        public static ni.game.spots.Dot FindDotOnEntity(global::App.Entity entity, ni.utils.str.Str data) {
            if (!ni.utils.str.Str.isNullOrEmpty(data)) {
                DotComponent component = entity.GetComponent<DotComponent>(index);
                if (component != null) {
                    return component.LookupDotByData(data);
                }
            }
            return null;
        }
        /// <summary>
        /// Adds the matching dots to the given list without clearing it first, so results from
        /// several calls add up. AppendDotsByData does the same for a standard List.
        /// </summary>
        public void CollectDotsByData(ni.utils.str.Str data, global::Collections.ActionList<ni.game.spots.Dot> result) {
            global::Collections.IGenericIndexed<ni.game.spots.Dot> dots = this.GetDots();
            for (int i = 0; i < dots.size(); i++) {
                ni.game.spots.Dot dot = dots.get(i);
                if (ReferenceEquals(dot.myData, data) && !dot.isDefaultPosition) {
                    result.add(dot);
                }
            }
        }
        public void AppendDotsByData(ni.utils.str.Str data, System.Collections.Generic.List<ni.game.spots.Dot> result) {
            global::Collections.IGenericIndexed<ni.game.spots.Dot> dots = this.GetDots();
            for (int i = 0; i < dots.size(); i++) {
                ni.game.spots.Dot dot = dots.get(i);
                if (ReferenceEquals(dot.myData, data) && !dot.isDefaultPosition) {
                    result.Add(dot);
                }
            }
        }
        /// <summary>
        /// Each global dot of the owner is cloned into this entity, so moving an entity's dot
        /// leaves the registry copy untouched.
        /// </summary>
        public void AddGlobalDotsByOwner(ni.utils.str.Str owner) {
            global::Collections.IGenericIndexed<ni.game.spots.Dot> ownerDots = GetGlobalDotsByOwner(owner);
            if (ownerDots != null) {
                for (int i = 0; i < ownerDots.size(); i++) {
                    this.AddDot(ownerDots.get(i).clone());
                }
            }
        }
        /// <summary>
        /// Writes only dots that are not in the global registry or that differ from it in position
        /// or angle. The dots array is created lazily, so the key is absent when nothing differs.
        /// </summary>
        public override void serialize(ni.serialization.JsonSerializer json) {
            base.serialize(json);
            if (this.GetDots().size() > 0) {
                ni.serialization.JsonSerializer.Array dotsArray = null;
                for (int i = 0; i < this.GetDots().size(); i++) {
                    ni.game.spots.Dot dot = this.GetDots().get(i);
                    ni.game.spots.Dot registered = GetGlobalDotById(dot.myId);
                    if (registered == null || !(dot.myPosition == registered.myPosition) || dot.myAngle != registered.myAngle) {
                        if (dotsArray == null) {
                            dotsArray = json.addArray("dots", null);
                        }
                        ni.serialization.JsonSerializer item = dotsArray.addItem();
                        item.@add("id", dot.myId);
                        item.@add("data", dot.myData.String);
                        item.@add("x", dot.myPosition.x);
                        item.@add("y", dot.myPosition.y);
                        item.@add("z", dot.myPosition.z);
                        item.@add("angle", dot.myAngle);
                        if (!dot.myIsVisibleInEditor) {
                            item.@add("isVisibleInEditor", dot.myIsVisibleInEditor);
                        }
                        if (dot.myIsLocalDot) {
                            item.@add("localDot", true);
                        }
                    }
                }
            }
        }
        public override void unSerialize(ni.serialization.JsonSerializer json) {
            base.unSerialize(json);
            // The entity's name becomes the owner of any local dot picked up below.
            ni.utils.str.Str owner = json.getStr("name");
            ni.serialization.JsonSerializer.Array dotsArray = json.getArray("dots");
            if (dotsArray != null) {
                for (int i = 0; i < dotsArray.size(); i++) {
                    ni.serialization.JsonSerializer item = dotsArray.getItem(i);
                    // Entries without an id read as -1 and are ignored.
                    long id = item.getLong("id", -1L);
                    if (id >= 0L) {
                        // Lookup order is this entity's dots first, then the local registry. A
                        // local dot is taken into this entity with data, owner and visibility from
                        // the entry. An id found in neither is logged as unknown.
                        ni.game.spots.Dot dot = this.FindDotById(id);
                        if (dot == null) {
                            dot = GetLocalDotById(id);
                            if (dot != null) {
                                dot.myData = item.getStr("data");
                                dot.myOwner = owner;
                                dot.myIsVisibleInEditor = item.getBool("isVisibleInEditor", true);
                                this.AddDot(dot);
                            }
                        }
                        if (dot == null) {
                            global::Tweening.GameContext.getLogger(global::Tweening.LogLevel.error)?.log("red", "Found dot with unknown id: " + id.ToString());
                        } else {
                            // Position and angle from the entry override whatever the found dot
                            // held, reversing the diff-only write in serialize.
                            float x = item.getFloat("x", 0f);
                            float y = item.getFloat("y", 0f);
                            float z = item.getFloat("z", 0f);
                            dot.myPosition = new UnityEngine.Vector3(x, y, z);
                            dot.myAngle = item.getInt("angle", 270);
                        }
                    }
                }
            }
        }
        public static bool HasDotOnEntity(global::App.Entity entity, ni.utils.str.Str data) {
            return FindDotOnEntity(entity, data) != null;
        }
        /// <summary>
        /// Falls back in stages: zero when the entity has no transform, the transform's position
        /// when no dot matches data, and otherwise the dot's world position.
        /// </summary>
        public static UnityEngine.Vector3 GetDotPosition(global::App.Entity entity, ni.utils.str.Str data = null) {
            ni.game.spots.Dot dot = FindDotOnEntity(entity, data);
            ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (objectTransform == null) {
                return UnityEngine.Vector3.zero;
            }
            if (dot != null) {
                return ComputeDotWorldPosition(entity, dot, objectTransform, false);
            }
            return objectTransform.GetPosition3D();
        }
        /// <summary>
        /// Scales the dot's local offset by the transform scale, then rotates it about the
        /// transform origin by the XY angle in degrees (0.017453292 is π/180). For example, a
        /// transform at (10,0) with scale 1 and angle 90° puts a dot at (2,0) at about (10,2). z is
        /// lowered by 0.001.
        /// </summary>
        public static UnityEngine.Vector3 ComputeDotWorldPosition(global::App.Entity entity, ni.game.spots.Dot dot, ObjectTransform objectTransform = null, bool absoluteScale = false) {
            if (objectTransform == null) {
                objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            }
            if (dot != null) {
                float scaleX = objectTransform.GetScaleX();
                float scaleY = objectTransform.GetScaleY();
                // With absoluteScale, negative scales are made positive, so a mirrored entity does
                // not mirror its dot offsets.
                if (scaleX < 0f & absoluteScale) {
                    scaleX = -scaleX;
                }
                if (scaleY < 0f & absoluteScale) {
                    scaleY = -scaleY;
                }
                UnityEngine.Vector3 shifted = new UnityEngine.Vector3(objectTransform.x + scaleX * dot.myPosition.x, objectTransform.y + scaleY * dot.myPosition.y, objectTransform.z + dot.myPosition.z - 0.001f);
                float angle = objectTransform.GetXYAngle() * 0.017453292f;
                float cos = UnityEngine.Mathf.Cos(angle);
                float sin = UnityEngine.Mathf.Sin(angle);
                float rotatedX = objectTransform.x + (shifted.x - objectTransform.x) * cos + (objectTransform.y - shifted.y) * sin;
                float rotatedY = objectTransform.y + (shifted.x - objectTransform.x) * sin + (shifted.y - objectTransform.y) * cos;
                return new UnityEngine.Vector3(rotatedX, rotatedY, shifted.z);
            }
            return objectTransform.GetPosition3D();
        }
        /// <summary>
        /// Prefers the small selector dot and falls back to the big selector when the small one is
        /// missing.
        /// </summary>
        public static ni.game.spots.Dot FindSelectorDot(global::App.Entity entity) {
            ni.game.spots.Dot dot = FindDotOnEntity(entity, ni.game.logic.SystemStrings.str_smallSelector);
            if (dot == null) {
                dot = FindDotOnEntity(entity, ni.game.logic.SystemStrings.str_bigSelector);
            }
            return dot;
        }
        /// <summary>
        /// Rebuilds the registry from the dot files on disk rather than from memory, so it lists
        /// whatever files exist, including those saved as deleted. A file at the older registry
        /// location is removed first.
        /// </summary>
        public static void SaveRegistry() {
            ni.serialization.JsonSerializer json = new ni.serialization.JsonSerializer();
            ni.serialization.JsonSerializer.Array allDots = json.addArray("allDots", null);
            string oldRegistryPath = "Assets/Resources/Common/Config/do_not_commit_me_dotsConfig.txt";
            if (System.IO.File.Exists(oldRegistryPath)) {
                System.IO.File.Delete(oldRegistryPath);
            }
            string registryPath = "Assets/DontCommit/Resources/Common/Config/do_not_commit_me_dotsConfig.txt";
            string dotsDirectory = "Assets/Resources/Common/Config/dots/";
            if (System.IO.Directory.Exists(dotsDirectory)) {
                foreach (string filePath in System.IO.Directory.GetFiles(dotsDirectory, "*.txt", System.IO.SearchOption.AllDirectories)) {
                    // Each entry is stored as "Config/dots/" followed by the file name without its
                    // extension, the form LoadConfig passes on to createFromTextFile.
                    allDots.addItem().@add("path", "Config/dots/" + global::App.FileExplorerLauncher.getFileNameWithoutExtension(filePath));
                }
            }
            global::App.TextFile file = new global::App.TextFile(registryPath);
            file.WriteAll(json.serialize());
        }
        private readonly global::Collections.ActionList<ni.game.spots.Dot> myDots = new global::Collections.ActionList<ni.game.spots.Dot>(8);
        /// <summary>
        /// Ids only; Reset clears these together with myDots.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<long> myBusyDots = new System.Collections.Generic.HashSet<long>();
        public static readonly int index = global::App.ComponentMetaRegistry.Register(typeof(DotComponent)).GetIndex();
        private static readonly global::Collections.KeyValueMap<long, ni.game.spots.Dot> myLocalDotsById = new global::Collections.KeyValueMap<long, ni.game.spots.Dot>();
        private static readonly global::Collections.KeyValueMap<long, ni.game.spots.Dot> myGlobalDotsById = new global::Collections.KeyValueMap<long, ni.game.spots.Dot>();
        /// <summary>
        /// Built by RegisterGlobalDot. RemoveGlobalDot removes entries by id but keeps an owner's
        /// list even when it becomes empty.
        /// </summary>
        private static readonly global::Collections.KeyValueMap<ni.utils.str.Str, global::Collections.ActionList<ni.game.spots.Dot>> myGlobalDotsByOwner = new global::Collections.KeyValueMap<ni.utils.str.Str, global::Collections.ActionList<ni.game.spots.Dot>>();
        private static readonly global::Collections.ActionList<ni.game.spots.Dot> myGlobalDots = new global::Collections.ActionList<ni.game.spots.Dot>(8);
        private static readonly System.Collections.Generic.List<ni.utils.str.Str> DOT_TYPES = new System.Collections.Generic.List<ni.utils.str.Str>();
        private static readonly ni.utils.str.Str strConfigDotsConfig = ni.utils.str.Str.create("Config/dotsConfig");
        private static readonly ni.utils.str.Str strConfigDotsRegistry = ni.utils.str.Str.create("Config/do_not_commit_me_dotsConfig");
        private static string dotsPath = "Assets/Resources/Common/Config/dots/";
    }
}
