/*
 * Shows floating "+N" or "-N" labels with a resource icon when gameplay reports resources gained
 * or lost, reusing label windows from a pool per resource. initialize must run first: it creates
 * the holder object, pre-fills each resource's pool with hidden windows and subscribes to level
 * load and unload. On level load the manager subscribes to ResourcesAddedEvent and
 * ResourcesRemovedEvent, and each event schedules staggered labels that play a hop-and-fade tween
 * whose callback returns the window to its pool. On unload, busy windows go back to their pools,
 * the per-level listeners are unlistened and tracked tweens are removed. FireResourceAddedEvent is
 * an action that parses a JSON "variables" string into resource values and fires
 * ResourcesAddedEvent at its entity's position.
 */
using System.Collections.Generic;
using ni.events;
using ni.game.based;
using ni.game.gameresources;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using Collections;
using Editor;
using EditorEvents;
using Audio;

namespace ni.game.logic
{
    public class FlyingResourcesManager
    {
        /// <summary>
        /// Parent of every label window; createFlyingResourceWindow calls addChild on it, so
        /// initialize must run before any window is created.
        /// </summary>
        private BaseObject myFlyingResourcesHolder;
        /// <summary>
        /// Listeners registered on level load, kept so onLevelUnLoadedHandler can unlisten them; a
        /// second load without an unload in between registers a second pair.
        /// </summary>
        private readonly List<IListenerHolder> myGameplayListeners = new List<IListenerHolder>();
        /// <summary>
        /// Label tweens added when a label starts animating; entries are only dropped on level
        /// unload, when they are removed from TweenManager.
        /// </summary>
        private readonly List<ITweener> myGameplayTweens = new List<ITweener>();
        /// <summary>
        /// Idle windows per resource name; stacks are created lazily by getFlyingResourcePool.
        /// </summary>
        private readonly KeyValueMap<Str, Stack<FlyingResourceCountWindow>> myFlyingResPool = new KeyValueMap<Str, Stack<FlyingResourceCountWindow>>();
        /// <summary>
        /// Windows currently handed out by getFlyingResourceWindow and not yet returned by
        /// freeFlyingResourceWindow.
        /// </summary>
        private readonly HashSet<FlyingResourceCountWindow> myBusyFlyingResources = new HashSet<FlyingResourceCountWindow>();
        
        public void initialize()
        {
            myFlyingResourcesHolder = BaseObject.createObject<BaseObject>();
            myFlyingResourcesHolder.name = "FlyingResourcesHolder";
            GameContext.addObject(myFlyingResourcesHolder);

            // Ten hidden windows are prebuilt per resource variable, e.g. three resources give
            // thirty windows under the holder.
            var _resources = GameContext.logicManager.getVariables(SystemStrings.str_resource);
            for (int i = 0; i < _resources.Count; i++)
            {
                var _resource = _resources[i];

                var stack = getFlyingResourcePool(_resource.getName());
                
                for (int j = 0; j < 10; j++)
                {
                    var _flyingResource = createFlyingResourceWindow(_resource);
                    stack.Push(_flyingResource);
                }
            }
            
            GameContext.eventRouter.registerListener<LevelLoadedEvent>(onLevelLoadedHandler);
            GameContext.eventRouter.registerListener<LevelUnLoadedEvent>(onLevelUnLoadedHandler);
        }

        private void onLevelLoadedHandler(LevelLoadedEvent e)
        {
            // The prefix goes before the formatted value, so adding 5 shows "+5" and removing it
            // shows "-5".
            myGameplayListeners.Add(GameContext.eventRouter.registerListener<ResourcesAddedEvent>(evt => createFlyingResources(evt.RESOURCES, evt.POSITION, "+")));
            myGameplayListeners.Add(GameContext.eventRouter.registerListener<ResourcesRemovedEvent>(evt => createFlyingResources(evt.RESOURCES, evt.POSITION, "-")));
        }

        private void onLevelUnLoadedHandler(LevelUnLoadedEvent evt)
        {
            // The busy set is copied first because freeFlyingResourceWindow removes from it, and
            // changing a HashSet while enumerating it throws.
            List<FlyingResourceCountWindow> handleList = new List<FlyingResourceCountWindow>();
            var _enumerator = myBusyFlyingResources.GetEnumerator();
            while (_enumerator.MoveNext())
            {
                handleList.Add(_enumerator.Current);
            }

            for (int i = 0; i < handleList.Count; i++)
            {
                var _fr = handleList[i];
                freeFlyingResourceWindow(_fr.getResourceName(), _fr);
            }
            
            myBusyFlyingResources.Clear();

            for (int _i = 0; _i < myGameplayListeners.Count; _i++)
            {
                if (myGameplayListeners[_i] != null)
                {
                    myGameplayListeners[_i].unlisten();
                }
            }
            myGameplayListeners.Clear();

            // Tweens whose labels were already returned above are taken out of the tween manager.
            for (int _i = 0; _i < myGameplayTweens.Count; _i++)
            {
                if (myGameplayTweens[_i] != null)
                {
                    TweenManager.removeTween(myGameplayTweens[_i]);
                }
            }
            myGameplayTweens.Clear();
        }

        /// <summary>
        /// One label per visible resource, placed at targetPosition and revealed after a delay of
        /// 300 times its index in the list.
        /// </summary>
        private void createFlyingResources(List<CalcVarBase> resources, UnityEngine.Vector3 targetPosition, string textPrefix)
        {
            LevelObject _loData = LevelObject.getLevelObject();
            for (int i = 0; i < resources.Count; i++)
            {
                var _resource = resources[i];
                // Resources tagged as level-logic resources, visible or invisible, get no label,
                // but they still count toward i, so with index 1 skipped the labels at 0 and 2 are
                // delayed 0 and 600.
                if (!GameContext.logicManager.isVariableTagged(_resource.getName(), SystemStrings.str_levelLogicResource)
                    && !GameContext.logicManager.isVariableTagged(_resource.getName(), SystemStrings.str_levelLogicResourceInvisible))
                {
                    var _tooltip = getFlyingResourceWindow(_resource);
                    _tooltip.setResourceCount(textPrefix + StringUtils.formatAsInt(_resource.getValue()));
                    _tooltip.transform.position = new UnityEngine.Vector3(targetPosition.x, 
                                                                          targetPosition.y,
                                                                          _loData.GridgroundLayer.transform.position.z - 90 - _tooltip.zIndex);
                    // Kept hidden until its scheduled job runs, so staggered labels do not all
                    // show at once.
                    _tooltip.setActive(false);
                    GameContext.gameplayProcessor.Schedule(300 * i, () =>
                    {
                        _tooltip.setActive(true);
                        _tooltip.setAlpha(1);
                        // The hop tween on the transform is grouped with a 0.25 linear fade of
                        // alpha from 1 to 0.
                        ITweener _seq = new TweenGroup(new ITweener[]
                        {
                            TweenFactory.BuildTransformTopHopTween(_tooltip.transform),
                            new FloatTween(0.25f, 1, 0, EaseFunctions2.Linear, value =>
                            {
                                float _value = (float) value;
                                _tooltip.setAlpha(_value);
                            }, false)
                        }, true);

                        // When the group calls back, the window goes back to its resource's pool
                        // and leaves the busy set.
                        _seq.SetCallback(() => freeFlyingResourceWindow(_resource.getName(), _tooltip));
                        myGameplayTweens.Add(_seq);
                        TweenManager.addTween(_seq);
                    }, "FlyingResourceCountJob");
                }
            }
        }

        /// <summary>
        /// Never returns null; a missing stack is created and stored under resName.
        /// </summary>
        private Stack<FlyingResourceCountWindow> getFlyingResourcePool(Str resName)
        {
            Stack<FlyingResourceCountWindow> stack = myFlyingResPool.get(resName);
            if (stack == null)
            {
                stack = new Stack<FlyingResourceCountWindow>();
                myFlyingResPool.set(resName, stack);
            }

            return stack;
        }

        /// <summary>
        /// Builds a hidden window showing "0", named after the resource, with getIcon2 as its icon
        /// or getIcon when that is null or empty.
        /// </summary>
        private FlyingResourceCountWindow createFlyingResourceWindow(CalcVarBase resource)
        {
            var _flyingResource = BaseObject.createObject<FlyingResourceCountWindow>();
            _flyingResource.setResourceName(resource.getName());
            GameResource _res = GameContext.getApp().getGameDataModel().getResource(resource.getName());
            Str _resourceIcon = _res.getIcon2();
            if (Str.isNullOrEmpty(_resourceIcon))
            {
                _resourceIcon = _res.getIcon();
            }
            _flyingResource.setResourceIcon(_resourceIcon);
            _flyingResource.setResourceCount("0");
            _flyingResource.setActive(false);

            myFlyingResourcesHolder.addChild(_flyingResource);
            return _flyingResource;
        }

        private FlyingResourceCountWindow getFlyingResourceWindow(CalcVarBase resource)
        {
            var stack = getFlyingResourcePool(resource.getName());
			
            FlyingResourceCountWindow _result;
            // An empty pool builds a new window, so pools grow past their initial ten when many
            // labels overlap.
            if (stack.Count == 0)
            {
                _result = createFlyingResourceWindow(resource);
            }
            else
            {
                _result = stack.Pop();
            }
            
            // Marked busy so level unload can return it even if its tween never finishes.
            myBusyFlyingResources.Add(_result);
            return _result;
        }

        private void freeFlyingResourceWindow(Str resourceName, FlyingResourceCountWindow window)
        {
            var stack = getFlyingResourcePool(resourceName);
            // Hidden before pooling; removing from the busy set is a no-op when the window is not
            // in it.
            window.setActive(false);
            stack.Push(window);
            myBusyFlyingResources.Remove(window);
        }
    }

    /// <summary>
    /// Action that fires ResourcesAddedEvent with values parsed from its "variables" JSON field.
    /// </summary>
    public class FireResourceAddedEvent : ni.game.logic.actions.ActionBase
    {
        public List<CalcVarBase> myLogicManagerVariables = new List<CalcVarBase>();
        /// <summary>
        /// Rebuilt on every process call; this same list instance is handed to the fired event.
        /// </summary>
        public List<CalcVarBase> myVariables = new List<CalcVarBase>();
        /// <summary>
        /// Filled only by loadFromJson, so that must run before process.
        /// </summary>
        private Str[] myOperations;

        public override ActionBase createInstance()
        {
            return new FireResourceAddedEvent();
        }

        public override void loadFromJson(ni.serialization.JsonSerializer json)
        {
            base.loadFromJson(json);

            Str variables = json.getStr("variables");
            // Operations are separated by ';', e.g. "gold+5;wood+$bonus" gives two entries.
            myOperations = variables.split(';');
        }

        private void createMyVariables()
        {
            myVariables.Clear();
            // Each entry with a '+' splits into name and value; entries without '+' are skipped.
            for (int i = 0; i < myOperations.Length; ++i)
            {
                Str operation = myOperations[i];
                if (operation.String.Contains("+"))
                {
                    Str[] names = operation.split('+');

                    CalcVarBase variable;
                    // A value starting with "$" names a logic manager variable: with "wood+$bonus"
                    // and bonus equal to 3, wood becomes a float variable with value 3.
                    if (names[1].String.StartsWith("$"))
                    {
                        CalcVarBase val = GameContext.logicManager.getVariable(Str.create(names[1].String.Substring(1)));
                        variable = new CalcVarFloat(names[0], TypeConvert.asFloat(val.getValue()));
                    }
                    else
                    {
                        // Otherwise the literal text after '+' is turned into a variable, e.g.
                        // "gold+5" gives gold with value 5.
                        variable = CalcVarBase.createFromStringValue(names[0], names[1].String);
                    }
                    myVariables.Add(variable);
                }
            }
        }
        
        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            // complete is called at the end whether or not the entity is alive or any variable was
            // parsed.
            base.process(feature, entity, complete);

            if (entity.isAlive())
            {
                createMyVariables();
                
                if (myVariables.Count > 0)
                {
                    // The entity's world position becomes the target position of the labels in
                    // FlyingResourcesManager.
                    GameContext.eventRouter.fireEvent(new ResourcesAddedEvent(myVariables, entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().transform.position));
                }
            }

            complete();
        }
    }
}
