/*
 * Builds actions from JSON by name. The static constructor fills a map from action name to a
 * prototype instance. loadFromJson reads the "action" field, asks the matching prototype for a
 * fresh instance via createInstance, loads it and records the name as its type. registerAction
 * adds prototypes to the same map, so it affects later loads with that name. Several names share
 * one class, which then tells them apart by reading "action" itself, as BindAction and
 * BindFeatureAction do.
 */
using System;
using Collections;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.str;
using Tweening;

namespace ni.game.logic.actions
{
    public static class ActionFabric
    {
        /// <summary>
        /// Prototypes keyed by action name; this class only uses them to create instances and does
        /// not load JSON into them.
        /// </summary>
        private static KeyValueMap<Str, ActionBase> myActionsMap;

        static ActionFabric()
        {
            myActionsMap = new KeyValueMap<Str, ActionBase>();

            // Pairs such as bind/unbind, bindFeature/unbindFeature and pause/unpause map to the
            // same class; the created instance still receives the full JSON, including the
            // original "action" name.
            myActionsMap.set(Str.create("trace"), new TraceAction(""));
            myActionsMap.set(SystemStrings.str_changeVariables, new ChangeVariablesAction());
            myActionsMap.set(Str.create("spendCost"), new SpendCostAction());
            myActionsMap.set(SystemStrings.str_createParticleEffect, new CreateParticleEffectAction());
            myActionsMap.set(SystemStrings.str_changeMeshAnimator, new ChangeMeshAnimator());
            myActionsMap.set(SystemStrings.str_stopMeshAnimator, new StopMeshAnimator());
            myActionsMap.set(SystemStrings.str_startMeshAnimator, new StopMeshAnimator());
            myActionsMap.set(SystemStrings.str_pauseMeshAnimator, new PauseMeshAnimatorAction());
            myActionsMap.set(SystemStrings.str_unpauseMeshAnimator, new PauseMeshAnimatorAction());
            myActionsMap.set(SystemStrings.str_changeObjName, new ChangeObjName());
            myActionsMap.set(SystemStrings.str_changeObjNameLocale, new ChangeObjNameLocale());
            myActionsMap.set(Str.create("changeDescription"), new ChangeDescriptionAction());
            myActionsMap.set(Str.create("changeDarknessAlpha"), new ChangeDarknessAlphaAction());
            myActionsMap.set(Str.create("bind"), new BindAction());
            myActionsMap.set(Str.create("setSpeedCoefficient"), new SetSpeedCoefficientAction());
            myActionsMap.set(Str.create("unbind"), new BindAction());
            myActionsMap.set(SystemStrings.str_createObject, new CreateObjectAction());
            myActionsMap.set(Str.create("changeDisplayParameters"), new ChangeParametersAction());
            myActionsMap.set(SystemStrings.str_destroy, new DestroyAction());
            myActionsMap.set(SystemStrings.str_show, new ShowHideAction(true));
            myActionsMap.set(SystemStrings.str_hide, new ShowHideAction(false));
            myActionsMap.set(Str.create("unblockSpot"), new UnblockSpotAction());
            myActionsMap.set(SystemStrings.str_queueForWork, new QueueForWorkAction());
            myActionsMap.set(Str.create("sendAllCharacters"), new SendAllCharacters());
            myActionsMap.set(Str.create("sendCharacter"), new SendCharacter());
            myActionsMap.set(Str.create("forceMoveToDot"), new ForceMoveToDot());
            myActionsMap.set(Str.create("bindFeature"), new BindFeatureAction());
            myActionsMap.set(Str.create("unbindFeature"), new BindFeatureAction());
            myActionsMap.set(Str.create("writeBlackboard"), new WriteBlackboardAction());
            myActionsMap.set(Str.create("checkBlackboard"), new CheckBlackboardAction());
            myActionsMap.set(Str.create("checkLabel"), new CheckLabelAction());
            myActionsMap.set(Str.create("rotateBlackboardObjectToTargetDot"), new RotateBlackboardObjectToTargetDotAction());
            myActionsMap.set(Str.create("rotateToTarget"), new RotateToTargetAction());
            myActionsMap.set(Str.create("fireTriggerEvent"), new FireTriggerEventAction());
            myActionsMap.set(Str.create("fireEvent"), new FireEventAction());
            myActionsMap.set(Str.create("addLabel"), new AddLabelAction());
            myActionsMap.set(Str.create("removeLabel"), new RemoveLabelAction());
            myActionsMap.set(Str.create("playSound"), new PlaySoundAction());
            myActionsMap.set(Str.create("stopSound"), new PlaySoundAction());
            myActionsMap.set(Str.create("playIdleAnimation"), new PlayIdleAnimationAction());
            myActionsMap.set(Str.create("delay"), new DelayAction(0));
            myActionsMap.set(Str.create("random"), new RandomAction());
            myActionsMap.set(Str.create("addTweenEffect"), new AddTweenEffectAction());
            myActionsMap.set(Str.create("teleport"), new TeleportAction());
            myActionsMap.set(Str.create("addCheckmark"), new AddCheckmarkAction());
            myActionsMap.set(Str.create("removeCheckmark"), new RemoveCheckmarkAction());
            myActionsMap.set(Str.create("pushDestroy"), new PushDestroyObjectAction());
            myActionsMap.set(Str.create("popCreateObject"), new PopCreateObjectAction());
            myActionsMap.set(Str.create("addPart"), new AddPartAction());
            myActionsMap.set(Str.create("removePart"), new RemovePartAction());            
            myActionsMap.set(Str.create("doOnNearest"), new DoOnNearestAction());
            myActionsMap.set(Str.create("clearFOW"), new clearFOWAction());            
            myActionsMap.set(Str.create("changeBlackboardVariables"), new ChangeBlackboardVariables());
            myActionsMap.set(Str.create("trySpendAndDo"), new TrySpendAndDoAction());
        }


        /// <summary>
        /// Adds a prototype to the same map the static constructor fills, so later loadFromJson
        /// calls naming it go through its createInstance.
        /// </summary>
        public static void registerAction(Str name, ActionBase actionFabric)
        {
            myActionsMap.set(name, actionFabric);
        }

        public static ActionBase loadFromJson(JsonSerializer json)
        {
            Str name = json.getStr("action");
            // An unknown or missing name falls back to NoAction after a debug log, so this method
            // never returns null.
            ActionBase action = myActionsMap.get(name);

            if (action != null)
            {
                // A new object per load keeps fields and conditions separate between uses of the
                // same action name.
                action = action.createInstance();
            }
            else
            {
                GameContext.getLogger(LogLevel.debug)?.log("red", "ActionFabric: cannot find action = " + name.String);
                action = new NoAction();
            }

            // The type is set after loading, so a subclass's loadFromJson cannot rely on getType;
            // the subclasses shown read "action" from the JSON instead.
            action.loadFromJson(json);
            action.setType(name);

            return action;
        }
    }
}
