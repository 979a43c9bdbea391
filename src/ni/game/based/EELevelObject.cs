/*
 * Runs one game level: it loads layered entities and spots from JSON and saves them back in the
 * same per-layer layout. After loading it builds the spot graph, marks spots blocked by objects,
 * creates level tasks and weather listeners from triggers, and pauses level logic until a first
 * click that lands outside UI windows. Order matters: _unSerializeImpl creates entities through
 * createEntity, which queues runtime non-decor entities for descriptor binding, and then binds the
 * queue. onLoaded then pauses the game and schedules initAfterLoading, which relies on those spots
 * and bindings. Speed coefficients, the first-click flag, the selector animator and the binding
 * queue are static and shared by every instance, while tasks and production boosts belong to one
 * level.
 */
using System.Collections.Generic;
using ni.game.logic;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.draw;
using UnityEngine;
using ni.utils;
using ni.utils.math;
using ni.ui;
using ni.algo.graph;
using ni.animation.mesh;
using ni.animation;
using ni.utils.str;
using ni.events;
using ni.game.spots;
using ni.game.logic.features;
using Tweening;
using Collections;
using EditorEvents;
using Editor;
using App;

namespace ni.game.based
{
    /// <summary>
    /// Subclasses can hook in through onEntityLoaded, which adds the entity to its layer by
    /// default, and upgradeAllBuildings, which returns false here.
    /// </summary>
    public class EELevelObject : LevelObject
    {
        /// <summary>
        /// Static, so once one level consumes the first click, later level instances also see false
        /// unless something sets it back to true.
        /// </summary>
        public static bool myWaitForFirstClick = true;

        public static float myCharacterRunSpeedCoeff = 1.0f;
        public static float myCharacterJobSpeedCoeff = 1.0f;
        public static float myWorkerRunSpeedCoeff = 1.0f;
        public static float myWorkerJobSpeedCoeff = 1.0f;

        /// <summary>
        /// Maps a role to a speed coefficient; getSpeedLogicCoefficient reads a missing role as
        /// 1.0, so an empty map means normal speed for every role.
        /// </summary>
        private static readonly KeyValueMap<Str, float> myLogicSpeedCoefficients = new KeyValueMap<Str, float>();


        /// <summary>
        /// Per-layer entity storage behind the add, remove, move and layer-swap methods and behind
        /// serialize.
        /// </summary>
        private readonly LevelObjectsManager myLevelObjects = new LevelObjectsManager();
        /// <summary>
        /// Cleared and refilled from SpotManager on each buildGraph call.
        /// </summary>
        private readonly Graph<SpotNode> myGraph = new Graph<SpotNode>();
        /// <summary>
        /// Filled only in initAfterLoading, from triggers whose action has the form levelTask.name.
        /// </summary>
        private readonly List<Task> myTasks = new List<Task>();

        /// <summary>
        /// Root object for the editor's graph lines; destroyed and recreated on every buildGraph
        /// call, so old lines go away with it.
        /// </summary>
        private BaseObject myTechnicalObject;

        /// <summary>
        /// Set by startTasksListening and reset to null by stopTasksListening.
        /// </summary>
        private IListenerHolder myTriggerEventListenerHolder;

        /// <summary>
        /// getSpotTypeNames returns this same list instance, so a caller that edits it changes it
        /// for every caller.
        /// </summary>
        private static readonly List<Str> spotTypeNamesList = new List<Str>
        {
            Str.create("spot_blue"),
            Str.create("spot_yellow"),
            Str.create("spot_green"),
        };

		/// <summary>
		/// Static and created lazily by addSpecialSelector, so all level instances reuse one
		/// selector animator.
		/// </summary>
		private static MeshAnimator mySpecialSelector;
		/// <summary>
		/// Per-instance fade sequence, built once in addSpecialSelectorToWorkerBase and rewound for
		/// each later use.
		/// </summary>
		private ITweener mySpecialSelectorTween;

        public Entity myWorkerBase;
		/// <summary>
		/// Static queue that createEntity fills and _unSerializeImpl drains after all layers are
		/// read; capacity 1024 is only the initial size.
		/// </summary>
		protected static readonly ActionList<ForwardingEntity> myEntitiesForBinding = new ActionList<ForwardingEntity>(1024);

		public Graph<SpotNode> getSpotGraph()
        {
            return myGraph;
        }

        /// <summary>
        /// Returns the stored coefficient for the role, or 1.0 when none was set.
        /// </summary>
        public static float getSpeedLogicCoefficient(Str role)
        {
            if (myLogicSpeedCoefficients.containsKey(role))
            {
                return myLogicSpeedCoefficients.get(role);
            }
            return 1.0f;
        }

        public static void setSpeedLogicCoefficient(Str role, float value)
        {
            myLogicSpeedCoefficients.set(role, value);
        }
        
        protected static void clearSpeedLogicCoefficient()
        {
            myLogicSpeedCoefficients.clear();
        }

        /// <summary>
        /// Rebuilds the spot graph from SpotManager, so spots must already exist. In editor mode it
        /// also draws a line from each active spot to each of its active children; every line is
        /// parented to the technical layer object.
        /// </summary>
        public void buildGraph()
        {
            myGraph.clear();
            SpotManager.buildGraph(myGraph);

            if (myTechnicalObject != null) myTechnicalObject.destroy();
            if (GameContext.isEditorMode())
            {
                myTechnicalObject = BaseObject.createObject<BaseObject>(null);
                myTechnicalObject.name = "Technical Layer";

                for (int i = 0; i < myGraph.getNodesCount(); i++)
                {
                    Node<SpotNode> node = myGraph.getNode(i);
                    // Assumes every graph node's entity has an ObjectTransform with a base object;
                    // an edge is drawn only when both endpoint objects are active.
                    ObjectTransform transformDataComponentSrc = node.getValue().myEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
                    if (transformDataComponentSrc.GetBaseObject().gameObject.activeSelf)
                    {
                        List<Node<SpotNode>> children = node.getChildren();

                        for (int j = 0; j < children.Count; j++)
                        {
                            ObjectTransform transformDataComponentDest = children[j].getValue().myEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
                            if (transformDataComponentDest.GetBaseObject().gameObject.activeSelf)
                            {
                                // Both endpoints are shifted by -1 on z so the line is drawn at a
                                // different depth from the spots; line widths are 0.05 at both
                                // ends.
                                DrawUtils.createLine(transformDataComponentSrc.GetBaseObject().transform.position + new Vector3(0, 0, -1),
                                transformDataComponentDest.GetBaseObject().transform.position + new Vector3(0, 0, -1), 0.05f, 0.05f).transform.SetParent(myTechnicalObject.transform);
                            }

                        }
                    }
                }
            }
            else
            {
                // Outside the editor the technical layer object is still created, but it stays
                // empty.
                myTechnicalObject = BaseObject.createObject<BaseObject>(null);
                myTechnicalObject.name = "Technical Layer";
            }
        }

        public IIndexedCollection<ForwardingEntity> getEntities(int layer)
        {
            return myLevelObjects.getLayerEntities(layer);
        }

        public List<ForwardingEntity>[] getAllGameObjects()
        {
            return myLevelObjects.getAllGameObjects();
        }

        /// <summary>
        /// The manager returns the entity's transform, and the entity's base object is then
        /// attached to the ground layer at that transform's 3D position.
        /// </summary>
        public void addEntity(int layer, Entity entity)
        {
            ObjectTransform transformDataComponent = myLevelObjects.addEntity(layer, entity);
            GridgroundLayer.addChild(transformDataComponent.GetBaseObject(), transformDataComponent.GetPosition3D(), false);
        }

        public void removeEntity(Entity entity)
        {
            myLevelObjects.removeEntity(entity);
        }

        public void changeEntityLayer(int layer, Entity entity)
        {
            myLevelObjects.changeEntityLayer(layer, entity);
        }

        public void moveEntityUpOnLayer(ForwardingEntity entity)
        {
            myLevelObjects.moveEntityUpOnLayerInContext(entity);
        }

        public void moveEntityDownOnLayer(ForwardingEntity entity)
        {
            myLevelObjects.moveEntityDownOnLayerInContext(entity);
        }

        public void moveEntityTopOnLayer(List<ForwardingEntity> entities)
        {
            myLevelObjects.moveEntityTopOnLayer(entities);
        }

        public void moveEntityBottomOnLayer(List<ForwardingEntity> entities)
        {
            myLevelObjects.moveEntityBottomOnLayer(entities);
        }

        public void swapLayers(int layer, int anotherLayer)
        {
            myLevelObjects.swapLayers(layer, anotherLayer);
        }

        public void changeIsDecorFlag(ObjectTransform transformDataComponent)
        {
            myLevelObjects.changeIsDecorFlag(transformDataComponent);
        }

        /// <summary>
        /// Runs one job tick after onLoaded. It builds the graph, tracks removals of named
        /// entities, registers spot blockers, fixes front and back ordering, turns triggers into
        /// tasks and weather listeners, adds the click tween listener, and gives each animated
        /// entity one initial update.
        /// </summary>
        private void initAfterLoading()
        {
            buildGraph();

            IGenericIndexed<Entity> entities = GameContext.entityEngine.getEntities(GameContext.entityEngine.
                createFilter(typeof(EntityBindings)).build());

            // NamedObjects only acts on removal, so named entities that are destroyed later drop
            // out of the name registry and lose their labels.
            GameContext.entityEngine.addCollectionListener(
                GameContext.entityEngine.createFilter(typeof(NameComponent)).build(),
                new NamedObjects());

            // Only entities whose descriptor reports isSpotBlocker claim spots; entities without a
            // descriptor are skipped.
            for (int i = 0; i < entities.size(); i++)
            {
                ForwardingEntity entity = (ForwardingEntity)entities.get(i).Unwrap();

                EntityBindings gameObjectDataComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);
                if (gameObjectDataComponent.myGameObjectDescriptor != null)
                {
                    if (gameObjectDataComponent.myGameObjectDescriptor.isSpotBlocker())
                    {
                        blockSpotsForEntity(entity);
                    }
                }
            }
            updateUpPositions();
            
			//init levelTask
            myTasks.Clear();
            // The action is split on dots and must give exactly two parts: "levelTask.collect"
            // becomes a Task initialised with "collect", "weather.stop" and
            // "weather.stopLightning" add listeners, and "a.b.c" or "plain" is ignored.
            List<Trigger> triggerList = getTriggers();
            if (triggerList != null)
            {
                for (int i = 0; i < triggerList.Count; i++)
                {
                    string[] stringList = triggerList[i].getAction().Split('.');
                    if (stringList.Length == 2)
                    {
						if (stringList[0] == "levelTask")
                        {
                            Task currentTask = new Task();
                            currentTask.init(stringList[1], triggerList[i]);
                            myTasks.Add(currentTask);
                        }
                        else if (stringList[0] == "weather")
                        {
                            // Copied into a local so each lambda compares against its own
                            // trigger's action; a listener fires only when an event carries that
                            // exact action and its condition check passes.
                            Trigger triggerWeather = triggerList[i];
                            if (stringList[1] == "stop")
                            {
                                listenEvents<TriggerEvent>((evt) =>
                                {
                                    if (evt.TRIGGER_ACTION == triggerWeather.getAction() &&
                                        evt.TRIGGER_CONDITION.check())
                                    {
                                        stopWeather();
                                    }
                                });
                            }
                            else if (stringList[1] == "stopLightning")
                            {
                                listenEvents<TriggerEvent>((evt) =>
                                {
                                    if (evt.TRIGGER_ACTION == triggerWeather.getAction() &&
                                        evt.TRIGGER_CONDITION.check())
                                    {
                                        stopLightning();
                                    }
                                });
                            }
                        }
					}
                }
			}

            // On an entity click, the entity's tween stored under str_click is restarted, or built
            // and stored on first use. Entities without a TweenController get no effect.
            listenEvents<EntityClickEvent>((evt) =>
            {
                // Deferred through the gameplay processor with delay 0 instead of running inside
                // the event dispatch.
                GameContext.gameplayProcessor.Schedule(0, () =>
                {
                    TweenController tweenController = evt.myEntity.GetComponent<TweenController>(TweenController.index);
                    if (tweenController != null)
                    {
                        ITweener tween = tweenController.FindTween(SystemStrings.str_click);
                        if (tween != null)
                        {
                            tween.Stop(false);
                        }
                        else
                        {
                            tween = TweenFactory.BuildLiveEntityBoundsSequence((Entity)evt.myEntity, true);
                            tweenController.AddTween(SystemStrings.str_click, tween);
                        }
                        // Rewinding before adding to TweenManager makes a reused tween play again
                        // from its start rather than resume where it stopped.
                        tween.Rewind();
                        TweenManager.addTween(tween);
                    }
                }, "EntityClickEvent");
            });

            // Each entity with an AnimationComponent gets a single update call with arguments 0
            // and 1f before play begins.
            IGenericIndexed<Entity> entitiesWithLogicStepManagerComponent = GameContext.entityEngine.
                getEntities(
                GameContext.entityEngine.createFilter(
                    typeof(AnimationComponent)).
                    build());

            for (int i = 0; i < entitiesWithLogicStepManagerComponent.size(); i++)
            {
                entitiesWithLogicStepManagerComponent.get(i).GetComponent<AnimationComponent>(AnimationComponent.index).update(0, 1f);
            }
        }

        /// <summary>
        /// Links the entity to the spots it blocks and stores the resulting list in its blackboard
        /// under str_blockedSpot, replacing any earlier value. Requires DotComponent and
        /// BlackboardComponent on the entity.
        /// </summary>
        public void blockSpotsForEntity(ForwardingEntity entity)
        {
            DotComponent dotComponent = entity.GetComponent<DotComponent>(DotComponent.index);
            ActionList<Dot> blockers = new ActionList<Dot>(8);
            ActionList<SpotNode> spots = new ActionList<SpotNode>(8);
            // Dots tagged str_blocker each map to their nearest spot; with no such dots, the
            // entity's own dot position is used instead.
            dotComponent.CollectDotsByData(SystemStrings.str_blocker, blockers);

            if (blockers.size() > 0)
            {
                for (int i = 0; i < blockers.size(); i++)
                {
                    Dot blockerDot = blockers.get(i);
                    Vector3 pos = DotComponent.ComputeDotWorldPosition((Entity)entity, blockerDot, null, false);

                    SpotNode spot = SpotManager.findNearestSpot(pos);
                    // A spot that already lists this entity as a blocker is left out of the stored
                    // list in this branch. If no nearest spot is found, the dot is skipped.
                    if (spot != null && !spot.getBlockers().Contains(entity))
                    {
                        spots.add(spot);
                        if (!spot.getBlockers().Contains(entity)) spot.addBlocker(entity);
                    }
                }
            }
            else
            {
                // Unlike the blocker-dot branch, this spot is stored in the list even when it
                // already had the entity as a blocker.
                SpotNode spot = SpotManager.findNearestSpot(DotComponent.GetDotPosition((Entity)entity, null));
                if (spot != null)
                {
                    spots.add(spot);
                    if (!spot.getBlockers().Contains(entity)) spot.addBlocker(entity);
                }
            }

            entity.GetComponent<BlackboardComponent>(BlackboardComponent.index).myBlackboard.set(SystemStrings.str_blockedSpot, spots);
        }

        /// <summary>
        /// Pauses level logic, defers the rest of the set-up to initAfterLoading on the next job
        /// tick, and waits for a qualifying first click to unpause.
        /// </summary>
        public override void onLoaded()
        {
            base.onLoaded();

            // Declared before it is assigned so the lambda can unregister itself through this
            // variable.
            IListenerHolder mouseClickEventHolder = null;
            mouseClickEventHolder = listenEvents<MouseClickEvent>((evt) =>
            {
                if (!GameContext.windowManager.isWindowAccessibleForEvents(this))
                {
                    return;
                }

                // If the topmost hit collider belongs to an object inside any UI window, the click
                // is ignored for unpausing purposes.
                Collider collider = GameContext.windowManager.getTopCollision().collider;
                if (collider != null)
                {
                    BaseObject baseObject = GameContext.windowManager.getRegisteredCollider(collider);
                    if (baseObject != null)
                    {
                        UIWindowBaseObject win1 = baseObject.getParentWindow() as UIWindowBaseObject;
                        UIWindowBaseObject win2 = null;
                        // Walks up the window chain; win2 ends as the outermost window, and it is
                        // non-null whenever the hit object has a parent window at all.
                        while (win1 != null)
                        {
                            win2 = win1;
                            win1 = win1.Parent?.getParentWindow() as UIWindowBaseObject;
                        }
                        if (win2 != null) return;
                    }
                }

                // Only the first click that passes the checks, and only while the pause listener
                // is alive, unregisters this handler and lifts the pause 100 units later through
                // the job processor.
                if (myWaitForFirstClick && isPauseListenerAlive())
                {
                    mouseClickEventHolder.unlisten();
                    myWaitForFirstClick = false;
                    GameContext.jobProcessor.Schedule(100, () =>
                    {
                        GameTime.SetPausedByLevelLogic(false);
                    }, "unpause");
                }
            });

            // Set here, before initAfterLoading runs, so nothing in the level advances while
            // set-up is pending.
            GameTime.SetPausedByLevelLogic(true);

            GameContext.jobProcessor.Schedule(0, () => initAfterLoading(), "initAfterLoading");

            if (!GameContext.isEditorMode())
            {
                // Layer-change events are forwarded to the entity manager only outside the editor.
                listenEvents<LayerChangedEvent>((evt) => myLevelObjects.processLayerChangedEvent(evt));
            }
        }

        // Определение сущностей на уровне по отношению к другим объекатм, находящимся сзади/впереди
        private void updateUpPositions()
        {
            
            // Only entities with both a MeshAnimationComponent and a NameComponent are processed;
            // each one passes its layer and y position to updateUpPartsPosition.
            IGenericIndexed<Entity> upSpriteRendererIntercepterEntities = GameContext.entityEngine.getEntities(
                GameContext.entityEngine.createFilter(typeof(MeshAnimationComponent), typeof(NameComponent)).build());
            for (int i = 0; i < upSpriteRendererIntercepterEntities.size(); ++i)
            {
                ForwardingEntity sourceEntity = (ForwardingEntity)upSpriteRendererIntercepterEntities.get(i).Unwrap();
                ObjectTransform transformDataComponent = sourceEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
                if (transformDataComponent != null && transformDataComponent.GetBaseObject() != null)
                {
                    ObjectTransform tempTD = sourceEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
                    if (tempTD != null)
                    {
                        transformDataComponent.GetBaseObject().updateUpPartsPosition(tempTD.GetLayer(), transformDataComponent.y);
                    }
                }
            }
        }

        /// <summary>
        /// The default just adds the entity to its layer; overriding it without calling addEntity
        /// leaves the entity out of the layer manager and the ground layer.
        /// </summary>
        protected virtual void onEntityLoaded(int layer, ForwardingEntity entity)
        {
            addEntity(layer, (Entity)entity);
        }

        /// <summary>
        /// Reads the "layers" array; each item's index becomes the layer number for its "objects".
        /// Spot records become runtime spots outside the editor and entities inside it; every other
        /// record goes through createEntity and onEntityLoaded.
        /// </summary>
        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, callOnCreate);

            // Cleared first so spots from a previously loaded level do not survive into this one.
            SpotManager.clear();

            int decorCounter = 0;
            JsonSerializer.Array layersArray = serializer.getArray("layers");
            if (layersArray != null)
            {
                for (int i = 0; i < layersArray.size(); i++)
                {
                    JsonSerializer layer = layersArray.getItem(i);
                    JsonSerializer.Array objectsArray = layer.getArray("objects");
                    for (int j = 0; j < objectsArray.size(); j++)
                    {
                        JsonSerializer entityJson = objectsArray.getItem(j);
                        bool isEEDataEditor = GameContext.isEditorMode();
                        Str type = entityJson.getStr("type");

                        // Runtime spots read x and y (default 0) and type "t" (default 0) and are
                        // created without an entity.
                        if (!isEEDataEditor && type == SystemStrings.str_spot)
                        {
                            float x = entityJson.getFloat("x", 0);
                            float y = entityJson.getFloat("y", 0);
                            SpotManager.createSpot(entityJson.getInt("t", 0), x, y, i, 0.24f);
                        }
                        else
                        {
                            // createEntity returns null for types that are neither animator types
                            // nor spots, and the next line then fails, so the level data is
                            // expected to contain only those types.
                            ForwardingEntity entity = createEntity(entityJson, layer: i);
                            ObjectTransform transformData = entity.GetComponent<ObjectTransform>(ObjectTransform.index);

                            if (transformData.IsDecor())
                            {
                                // decorCounter runs across all layers and is never reset per
                                // layer: on layer 0 the first decor gets z = -LAYERS_DISTANCE, the
                                // next gets -LAYERS_DISTANCE - 0.0001, and a decor on layer 1
                                // after those two gets -2*LAYERS_DISTANCE - 0.0002.
                                transformData.z = -ObjectTransform.LAYERS_DISTANCE * (i + 1) - decorCounter * 0.0001f;
                                ++decorCounter;
                            }

                            onEntityLoaded(i, entity);
                        }
                    }
                }
            }

            // Binding waits until every layer is read, so a bound entity can already see all the
            // other loaded entities; the queue is static and is cleared right after.
            for (int entityIndex = 0; entityIndex < myEntitiesForBinding.size(); ++entityIndex)
                GameContext.gameObjectDescriptorManager.bindEntity(myEntitiesForBinding.get(entityIndex), null);
            myEntitiesForBinding.clear();

            // When the level is destroyed, task listening stops, every boosted feature's
            // timerCoeff goes back to 1.0, and every add-label listener is unregistered.
            addDestroyHandler(new HookHandler(() =>
            {
                stopTasksListening();

                foreach (KeyValueMap<Str, List<FeatureBase>>.MapEntry pair in myFeaturesUnderBoostProductionSpeed)
                {
                    for (int j = 0; j < pair.Value.Count; j++)
                    {
                        pair.Value[j].timerCoeff = 1.0f;
                    }
                }

                myFeaturesUnderBoostProductionSpeed.clear();
                
                foreach (KeyValueMap<Str, IListenerHolder>.MapEntry pair in myAddLabelListeners)
                {
                    pair.Value.unlisten();
                }
            }));
        }

        public Task getTask(int index)
        {
            return myTasks[index];
        }

        public int getTaskIndex(Task task)
        {
            return myTasks.IndexOf(task);
        }

        public int getTasksCount()
        {
            return myTasks.Count;
        }

        /// <summary>
        /// One pass that swaps a completed task with an incomplete task right after it. [C,N,N]
        /// becomes [N,N,C] because the moved task is checked again at the next index, while [C,C,N]
        /// becomes [C,N,C].
        /// </summary>
        public void sortTasks()
        {
            if (myTasks.Count > 1)
            {
                for (int idx1 = 0; idx1 < myTasks.Count - 1; idx1++)
                {
                    Task task1 = myTasks[idx1];
                    if (task1.isComplete())
                    {
                        Task task2 = myTasks[idx1 + 1];
                        if (!task2.isComplete())
                        {
                            myTasks[idx1] = task2;
                            myTasks[idx1 + 1] = task1;
                        }
                    }
                }
            }
        }

        public void startTasksListening()
        {
            // Reacts only to trigger actions of the form levelTask.name; the holder is kept so
            // stopTasksListening can remove the listener.
            myTriggerEventListenerHolder = listenEvents<TriggerEvent>((evt) =>
            {
                string[] strings = evt.TRIGGER_ACTION.Split('.');
                if (strings.Length == 2)
                {
                    if (strings[0] == "levelTask")
                    {
                        if (myTasks.Count > 0)
                        {
                            for (int i = 0; i < myTasks.Count; i++)
                            {
                                bool isComplete = myTasks[i].isComplete();
                                if (!isComplete) break;
                            }
                        }
                    }
                }
            });
        }

        public void stopTasksListening()
        {
            if (myTriggerEventListenerHolder != null)
            {
                myTriggerEventListenerHolder.unlisten();
                myTriggerEventListenerHolder = null;
            }
        }

        /// <summary>
        /// Writes GameSettings.LayersNumber() layers in index order, so _unSerializeImpl rebuilds
        /// each entity on the layer given by its array position.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);

            JsonSerializer.Array layersArray = serializer.addArray("layers");
            for (int i = 0; i < GameSettings.LayersNumber(); i++)
            {
                JsonSerializer layer = layersArray.addItem();

                IIndexedCollection<ForwardingEntity> layerEntities = myLevelObjects.getLayerEntities(i);
                JsonSerializer.Array objectsArray = layer.addArray("objects");
                for(int j = 0; j < layerEntities.size(); j++)
                {
                    ForwardingEntity entity = layerEntities.get(j);

                    // проверка на всяк случай. В Releasе - По идее, таких не должно быть, тк изначально, в entityEngine их не добавляем
                    if (!entity.isAlive()) continue;

                    JsonSerializer objectSerializer = objectsArray.addItem();
                    ObjectTransform transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                    // The stored layer is overwritten with the array index before serialisation,
                    // so the saved data and the layer order agree.
                    transformDataComponent.SetLayer(i);
                    ni.utils.EntityUtils.serialize(entity, objectSerializer);

                }
            }
        }

        protected override void onCreated()
        {
            // Registration happens before the base onCreated runs.
            registerForUpdates();
            base.onCreated();
        }

        /// <summary>
        /// Numbers above LevelsNumber up to LevelsNumber + ExtraLevelsNumber are shifted down; with
        /// 40 regular and 10 extra levels, 43 gives 3, while 40 and 51 come back unchanged.
        /// </summary>
        public static int getLevelTitle(int levelNum)
        {
            if (levelNum > GameSettings.LevelsNumber() &&
                levelNum <= GameSettings.LevelsNumber() + GameSettings.ExtraLevelsNumber())
            {
                levelNum -= GameSettings.LevelsNumber();
                return levelNum;
            }
            else
            {
                return levelNum;
            }
        }

        public static List<Str> getSpotTypeNames()
        {
            return spotTypeNamesList;
        }

        /// <summary>
        /// Builds an entity from a named animator resource, configures its naming, dots, animation,
        /// transform from the shared per-name asset data, optional tiling and hover tracking.
        /// Optional settings come from serializer when one is given.
        /// </summary>
        public static ForwardingEntity createEntityForAnimator(Str meshAnimatorObjectName, Str sequenceName = null,
            JsonSerializer serializer = null, SequenceSwitchType sequenceSwitchType = SequenceSwitchType.Normal)
        {
            BaseObject temp = AnimatorRegistry.createFromResource(meshAnimatorObjectName);
            ForwardingEntity entity = EntityUtils.createEntityWithCommonComponents(temp.getEntity());

            Str myName = Str.Empty;
            int fps = 0;
            int camera = 6;
            int layerInEditor = -1;
            bool useAlphaWithCollider = true;
            bool enableAtRuntime = true;
            bool stopAnimation = false;
            bool useTiling = false;
            float tilingScaleX = 0;
            float tilingScaleY = 0;
            // Without a serializer the defaults above apply; with one, missing keys fall back to
            // the values given here, so a missing camera gives 0 rather than 6.
            if (serializer != null)
            {
                myName = serializer.getStr("name.locale");
                layerInEditor = serializer.getInt("layerNumber", -1);
                fps = serializer.getInt("fps", 0);
                camera = serializer.getInt("camera", 0);
                useAlphaWithCollider = serializer.getBool("useAlphaWithCollider", true);
                enableAtRuntime = serializer.getBool("enableAtRuntime", true);
                stopAnimation = serializer.getBool("stopAnimation", false);
                useTiling = serializer.getBool("useTiling");
                tilingScaleX = serializer.getFloat("tilingScaleX", 1);
                tilingScaleY = serializer.getFloat("tilingScaleY", 1);
            }

            ObjectTransform transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            transformDataComponent.SetBaseObject(temp);
            transformDataComponent.AutoUpdate = true;
            entity.GetComponent<ObjectReference>(ObjectReference.index).myIsUpdate = true;

            NameComponent objectName = entity.GetComponent<NameComponent>(NameComponent.index);
            objectName.GameObjectType(meshAnimatorObjectName);
            objectName.NameLocale(myName);

            // The default -1 is kept when no serializer or no "layerNumber" key is present.
            entity.GetComponent<ObjectTransform>(ObjectTransform.index).SetLayer(layerInEditor);

            DotComponent dotComponent = entity.GetComponent<DotComponent>((ComponentKey)GameContext.entityEngine.getComponentKey<DotComponent>());
            dotComponent.Reset();
            // Dots are reset and then refilled from the global dots registered for this object
            // type.
            dotComponent.AddGlobalDotsByOwner(objectName.GameObjectType());

            entity.GetComponent<GameplayTimeComponent>(GameplayTimeComponent.index).gameplayTime = true;

            // Places the new object at the origin with z 0.001 until its transform is applied
            // below.
            temp._sys_transform.position = new Vector3(0f, 0f, 0.001f);

            MeshAnimationComponent sac = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            if (sac != null)
            {
                // An empty name or a ParseException from setSequence falls back to the animator's
                // default sequence.
                if (!Str.isNullOrEmpty(sequenceName))
                {
                    try
                    {
                        sac.Animator().setSequence(sequenceName, sequenceSwitchType);
                    }
                    catch (ParseException)
                    {
                        sac.Animator().setSequence(sac.Animator().getDefaultSequence(), sequenceSwitchType);
                    }
                }
                else
                {
                    sac.Animator().setSequence(sac.Animator().getDefaultSequence(), sequenceSwitchType);
                }

                sac.Animator().setCameraIndex(camera);
                // An fps of 0 or less keeps the sequence's own frame rate.
                if (fps > 0)
                {
                    sac.Animator().setCurrentSequenceFPS(fps);
                }
            }

            if (temp.rendererHolder != null)
            {
                temp.rendererHolder.useAlphaWithCollider = useAlphaWithCollider;
            }

            AnimationComponent tc = entity.GetComponent<AnimationComponent>(AnimationComponent.index);
            if (tc != null)
            {
                tc.SetEnableAtRuntime(enableAtRuntime);
                // In the editor the object stays enabled even when enableAtRuntime is false; the
                // flag is still stored on the component.
                temp.setEnabled(GameContext.isEditorMode() ? true : enableAtRuntime);

                tc.SetStopAnimationOnLoad(stopAnimation);

                if (stopAnimation)
                {
                    tc.Stop(null, SequenceSwitchType.Normal);
                }
                else
                {
                    tc.StartPlaying();
                }
            }

            // Scale and angles come from transform data shared by all objects of this name,
            // created if absent, and are applied in a single ApplyTransform call.
            TransformData asset = ObjectTransform.GetOrCreateTransformData(meshAnimatorObjectName);

            float scaleX = asset.ScaleX;
            float scaleY = asset.ScaleY;
            transformDataComponent.SetScaleX(scaleX);
            transformDataComponent.SetScaleY(scaleY);

            transformDataComponent.SetXYAngle(asset.XYAngle);
            transformDataComponent.SetXZAngle(asset.XZAngle);

            transformDataComponent.ApplyTransform();

            // Tiling is only possible with a serializer because useTiling stays false without one;
            // in that case missing scale keys read as 1.
            if (useTiling)
            {
                temp.rendererHolder.tiling(tilingScaleX, tilingScaleY);
                temp.rendererHolder.updateShader();
            }

            // Hover enter and leave store this entity in static FrameUpdater fields, so only the
            // most recent hovered entity is visible there.
            temp.addOnHoverEnterDelegate(() =>
            {
                FrameUpdater.ENTITY_ENTERED = entity;
            });

            temp.addOnHoverLeaveDelegate(() =>
            {
                FrameUpdater.ENTITY_LEFT = entity;
            });

			LabelComponent.ApplyObjectSelectorScale(entity);

			return entity;
        }

        /// <summary>
        /// Dispatches on "type": animator types go through createEntityForAnimator with forced
        /// sequence switching, spot records become spot entities, and any other type returns null.
        /// </summary>
        public static ForwardingEntity createEntity(JsonSerializer entityJson, int layer)
        {
            Str type = entityJson.getStr("type");
            ForwardingEntity entity = null;
            // Если это динамический анимированный объект - создаем его по сериализатору
            if (type == SystemStrings.str_meshAnimator || type == SystemStrings.str_splineAnimator || type == SystemStrings.str_spineAnimator)
            {
                entity = createEntityForAnimator(entityJson.getStr("name"), entityJson.getStr("sequenceName"), serializer: entityJson,
                    sequenceSwitchType: SequenceSwitchType.Force);

                MeshAnimationComponent sac = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                if (sac != null)
                {
                    sac.myForceSwitchingSequence = SequenceSwitchType.Force;
                }
            }
            else if (type == SystemStrings.str_spot)
            {
                float x = entityJson.getFloat("x", 0);
                float y = entityJson.getFloat("y", 0);
                entity = SpotManager.createEntityForSpot(entityJson.getInt("t", 0), x, y, layer);
                ObjectTransform transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                transformDataComponent.x = x;
                transformDataComponent.y = y;
                // Depth comes from the layer and y, so a lower or higher spot on the same layer
                // gets a different z.
                transformDataComponent.z = ObjectTransform.ComputeDepth(layer, y);
            }

            if (entity != null)
            {
                // Component data from the JSON is applied after the type-specific set-up, so it
                // overrides those defaults.
                EntityUtils.unSerialize(entity, entityJson);

                ObjectTransform transformDataComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
		        // x and y are read again after unSerialize, so the getFloatRounded2 values are the
		        // ones that end up on the transform.
		        transformDataComponent.x = (float) entityJson.getFloatRounded2("x", 0);
		        transformDataComponent.y = (float) entityJson.getFloatRounded2("y", 0);

                // При первом запуске в редакторе нам нельзя трогать объекты, крутить анимации и вообще что-либо делать
                // Пока tween не поставлен на рестар (в unload) - проигрывалась бы долгая анимация
                if (!GameContext.isEditorMode() && !entityJson.getBool("isDecor", false))
                {
                    myEntitiesForBinding.add(entity);
                }
            }

            return entity;
        }

        /// <summary>
        /// Registered for entities with a NameComponent; on removal it drops the entity's name
        /// registration, if it has a name, and removes all of its labels.
        /// </summary>
        private class NamedObjects : ISpotListener
        {
            public void entityAdded(Entity entity)
            {
            }

            public void entityRemoved(Entity entity)
            {
                NameComponent objectName = entity.GetComponent<NameComponent>(NameComponent.index);
                if (!Str.isNullOrEmpty(objectName.NameComponentData))
                {
                    NameComponent.RemoveNamedEntity(objectName.NameComponentData, (ForwardingEntity)entity.Unwrap());
                }

				LabelComponent.RemoveEntityLabels((ForwardingEntity)entity.Unwrap());
            }
        }

        public virtual bool upgradeAllBuildings()
        {
            return false;
        }

        /// <summary>
        /// Per label: the listener that boosts entities which receive the label later.
        /// </summary>
        private readonly KeyValueMap<Str, IListenerHolder> myAddLabelListeners = new KeyValueMap<Str, IListenerHolder>();
        /// <summary>
        /// Per label: the production features whose timerCoeff is driven by that label's boost.
        /// </summary>
        private readonly KeyValueMap<Str, List<FeatureBase>> myFeaturesUnderBoostProductionSpeed = new KeyValueMap<Str, List<FeatureBase>>();

        /// <summary>
        /// Applies coeff to every entity that has the label now and, for coeff not equal to 1, to
        /// entities that get it later. Coeff 2 adds bounce tweens and a listener; a later call with
        /// coeff 1 destroys the tweens, stops the listener and resets timerCoeff to 1 on all stored
        /// features.
        /// </summary>
        protected void applyProductionSpeedBooster(float coeff, Str label)
        {
            List<FeatureBase> featuresUnderBoost = myFeaturesUnderBoostProductionSpeed.get(label);
            if (featuresUnderBoost == null)
            {
                featuresUnderBoost = new List<FeatureBase>();
                myFeaturesUnderBoostProductionSpeed.set(label, featuresUnderBoost);
            }

            List<ForwardingEntity> inQueueEntities = LabelComponent.GetLabeledEntities(label);
            // The loop runs backwards over the labelled list; entities are only read here.
            for (int i = inQueueEntities.Count-1; i >= 0 ; i--)
            {
                addBounceScaleEffect(inQueueEntities[i], coeff, label);
                applyProductionSpeedEffect(inQueueEntities[i], coeff, label, featuresUnderBoost);
            }

            // NIMathUtils.equal is used instead of == so the float comparison goes through the
            // library's own equality test.
            if (!NIMathUtils.equal(coeff, 1f))
            {
                IListenerHolder listenerHolder = myAddLabelListeners.get(label);
                // One listener per label is created and reused; later calls restart it with listen
                // instead of registering a second one.
                if (listenerHolder == null)
                {
                    listenerHolder = GameContext.eventRouter.registerListener<AddLabelActionEvent>((evt) =>
                    {
                        if (evt.label == label)
                        {
                            addBounceScaleEffect(evt.entity, coeff, label);
                            applyProductionSpeedEffect(evt.entity, coeff, label, featuresUnderBoost);
                            for (int i = 0; i < featuresUnderBoost.Count; i++)
                            {
                                featuresUnderBoost[i].timerCoeff = coeff;
                            }
                        }
                    });
                    
                    myAddLabelListeners.set(label, listenerHolder);
                }
                else
                {
                    listenerHolder.listen();
                }
            }
            else
            {
                IListenerHolder listenerHolder = myAddLabelListeners.get(label);
                if (listenerHolder != null)
                {
                    listenerHolder.unlisten();
                }
            }
            
            // Features collected earlier for this label also receive the new coefficient, not only
            // those added in this call.
            for (int i = 0; i < featuresUnderBoost.Count; i++)
            {
                featuresUnderBoost[i].timerCoeff = coeff;
            }
        }

        /// <summary>
        /// Speeds up the running timers of the item-production and autoproduction features, when
        /// present, and records each feature once in the list. Assumes any entity with
        /// EntityBindings also has a descriptor.
        /// </summary>
        private void applyProductionSpeedEffect(ForwardingEntity entity, float coeff, Str label, List<FeatureBase> featuresUnderBoost)
        {
            EntityBindings gameObjectDataComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);

            if (gameObjectDataComponent != null)
            {
                FeatureBase featureProduction = gameObjectDataComponent.myGameObjectDescriptor.getFeature(SystemStrings.str_itemProduction);
                if (featureProduction != null)
                {
                    updateCoeffForRemainingTime(coeff, entity, featureProduction);

                    if (!featuresUnderBoost.Contains(featureProduction))
                    {
                        featuresUnderBoost.Add(featureProduction);
                    }
                }

                featureProduction = gameObjectDataComponent.myGameObjectDescriptor.getFeature(SystemStrings.str_autoproduction);
                if (featureProduction != null)
                {
                    updateCoeffForRemainingTime(coeff, entity, featureProduction);

                    if (!featuresUnderBoost.Contains(featureProduction))
                    {
                        featuresUnderBoost.Add(featureProduction);
                    }
                }
            }
        }

        /// <summary>
        /// For coeff not equal to 1, the bounce tween stored under the label is restarted, or
        /// created on first use; for coeff equal to 1 it is destroyed.
        /// </summary>
        private void addBounceScaleEffect(ForwardingEntity entity, float coeff, Str label)
        {
            if (!NIMathUtils.equal(coeff, 1))
            {
                TweenController gameObjectDescriptorDataComponent = entity.GetComponent<TweenController>(TweenController.index);
                if (gameObjectDescriptorDataComponent != null)
                {
                    ITweener tween = gameObjectDescriptorDataComponent.FindTween(label);
                    if (tween != null)
                    {
                        tween.Stop(false);
                    }
                    else
                    {
                        tween = TweenFactory.BuildLiveEntityBounceSequence((Entity)entity, true);
                        gameObjectDescriptorDataComponent.AddTween(label, tween);
                    }

                    tween.Rewind();
                    TweenManager.addTween(tween);
                }
            }
            else
            {
                TweenController gameObjectDescriptorDataComponent = entity.GetComponent<TweenController>(TweenController.index);
                if (gameObjectDescriptorDataComponent != null)
                {
                    gameObjectDescriptorDataComponent.destroyTween(label);
                }
            }
        }

        /// <summary>
        /// Only a timer already stored in the blackboard for this feature id is changed; with no
        /// blackboard or no timer, nothing happens.
        /// </summary>
        private static void updateCoeffForRemainingTime(float coeff, ForwardingEntity entity, FeatureBase feature)
        {
            BlackboardComponent blackboard = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            if (blackboard != null)
            {
                TimerTween timer = FeatureBase.getTimerTweenForFeature(blackboard, feature.id);
                if (timer != null)
                {
                    timer.setSpeedCoeff(coeff);
                }
            }
        }

		/// <summary>
		/// Stops the fade tween and hands the shared selector back to the current level with
		/// updates off and the object inactive; missing components are logged rather than thrown.
		/// </summary>
		protected void removeSpecialSelector()
		{
            TweenManager.removeTween(mySpecialSelectorTween);
            if (EELevelObject.mySpecialSelector != null)
            {
                GameContext.addToCurrentLevel(EELevelObject.mySpecialSelector);
                ObjectReference updaterComponent = EELevelObject.mySpecialSelector.getEntity().GetComponent<ObjectReference>(ObjectReference.index);
                if (updaterComponent != null)
                {
                    updaterComponent.myIsUpdate = false;
                }
                else
                {
                    GameContext.getLogger(LogLevel.error)?.log("red", "Missing UpdaterComponent for SpecialSelector");
                }
                AnimationComponent deltaTimeUpdaterComponent = EELevelObject.mySpecialSelector.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
                if (deltaTimeUpdaterComponent != null)
                {
                    deltaTimeUpdaterComponent.SetIsUpdate(false);
                }
                else
                {
                    GameContext.getLogger(LogLevel.error)?.log("red", "Missing DeltaTimeUpdaterComponent for SpecialSelector");
                }
                EELevelObject.mySpecialSelector.setActive(false);
            }
		}

		/// <summary>
		/// After 500 units on the gameplay processor, shows the selector at the worker base and
		/// plays a fade in, hold and fade out sequence, then removes it. Nothing happens while
		/// myWorkerBase is null.
		/// </summary>
		protected void addSpecialSelectorToWorkerBase()
		{
            if (myWorkerBase != null)
            {
                GameContext.gameplayProcessor.Schedule(500, () =>
                {
                    addSpecialSelector(myWorkerBase);
                    if (mySpecialSelectorTween == null)
                    {
                        // The sequence is a 1-unit fade from 0 to 1 alpha, a 2-unit delay and a
                        // 1-unit fade back to 0, four units in all; it is built once per instance
                        // and reused.
                        mySpecialSelectorTween = new TweenGroup(new ITweener[]
                        {
                            TweenFactory.BuildAlphableFadeTween((IAlphable)EELevelObject.mySpecialSelector.rendererHolder, true, 0f, 1f, 1f, EaseFunctions.QuadOut),
                            new DelayTween(2f),
                            TweenFactory.BuildAlphableFadeTween((IAlphable)EELevelObject.mySpecialSelector.rendererHolder, true, 1f, 0f, 1f, EaseFunctions2.EaseIn)
                        }, true);
                        // The selector is removed as soon as the sequence finishes.
                        mySpecialSelectorTween.SetCallback(() => removeSpecialSelector());
                    }
                    mySpecialSelectorTween.Rewind();
                    TweenManager.addTween(mySpecialSelectorTween);
                }, "workbase blinking");
            }
		}

        /// <summary>
        /// Creates the shared selector on first use, then places it on the target entity, makes it
        /// fully opaque and active, and turns its updates back on.
        /// </summary>
        private void addSpecialSelector(Entity targetEntity)
        {
            // Removing any running tween first keeps a restart from adding the same tween to
            // TweenManager twice.
            TweenManager.removeTween(mySpecialSelectorTween);
            if (EELevelObject.mySpecialSelector == null)
            {
                // On creation, a destroy handler is attached so the fade tween is destroyed
                // together with the selector.
                EELevelObject.mySpecialSelector = (MeshAnimator)AnimatorRegistry.createFromResource(SystemStrings.str_effectsphere1rotate);
                EELevelObject.mySpecialSelector.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);
                EELevelObject.mySpecialSelector.transform.localScale = new Vector3(1.1f, 0.55f, 1f);
                EELevelObject.mySpecialSelector.addDestroyHandler(new HookHandler(() =>
                {
                    if (mySpecialSelectorTween != null)
                    {
                        mySpecialSelectorTween.destroy();
                    }
                }));
            }
            AnimationComponent tc = EELevelObject.mySpecialSelector.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
            tc.StartPlaying();
            // Attached to the ground layer and then moved to the target's x and y, with z raised
            // by 0.1 relative to the target.
            GridgroundLayer.addChild(EELevelObject.mySpecialSelector, new Vector3());
            ObjectTransform transformDataComponentObjHolder = targetEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
            EELevelObject.mySpecialSelector.transform.localPosition = new Vector3(transformDataComponentObjHolder.x, transformDataComponentObjHolder.y, transformDataComponentObjHolder.z+0.1f);
		    EELevelObject.mySpecialSelector.rendererHolder.setAlpha(1f);
		    EELevelObject.mySpecialSelector.rendererHolder.updateShader();
            EELevelObject.mySpecialSelector.setActive(true);
            EELevelObject.mySpecialSelector.getEntity().GetComponent<ObjectReference>(ObjectReference.index).myIsUpdate = true;

            // Updates are turned on last, after position and alpha are set.
            tc.SetIsUpdate(true);
        }
    }
}
