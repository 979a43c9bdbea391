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
        private static KeyValueMap<Str, ActionBase> myActionsMap;

        static ActionFabric()
        {
            myActionsMap = new KeyValueMap<Str, ActionBase>();

            myActionsMap.put(Str.create("trace"), new TraceAction(""));
            myActionsMap.put(SystemStrings.str_changeVariables, new ChangeVariablesAction());
            myActionsMap.put(Str.create("spendCost"), new SpendCostAction());
            myActionsMap.put(SystemStrings.str_createParticleEffect, new CreateParticleEffectAction());
            myActionsMap.put(SystemStrings.str_changeMeshAnimator, new ChangeMeshAnimator());
            myActionsMap.put(SystemStrings.str_stopMeshAnimator, new StopMeshAnimator());
            myActionsMap.put(SystemStrings.str_startMeshAnimator, new StopMeshAnimator());
            myActionsMap.put(SystemStrings.str_pauseMeshAnimator, new PauseMeshAnimatorAction());
            myActionsMap.put(SystemStrings.str_unpauseMeshAnimator, new PauseMeshAnimatorAction());
            myActionsMap.put(SystemStrings.str_changeObjName, new ChangeObjName());
            myActionsMap.put(SystemStrings.str_changeObjNameLocale, new ChangeObjNameLocale());
            myActionsMap.put(Str.create("changeDescription"), new ChangeDescriptionAction());
            myActionsMap.put(Str.create("changeDarknessAlpha"), new ChangeDarknessAlphaAction());
            myActionsMap.put(Str.create("bind"), new BindAction());
            myActionsMap.put(Str.create("setSpeedCoefficient"), new SetSpeedCoefficientAction());
            myActionsMap.put(Str.create("unbind"), new BindAction());
            myActionsMap.put(SystemStrings.str_createObject, new CreateObjectAction());
            myActionsMap.put(Str.create("changeDisplayParameters"), new ChangeParametersAction());
            myActionsMap.put(SystemStrings.str_destroy, new DestroyAction());
            myActionsMap.put(SystemStrings.str_show, new ShowHideAction(true));
            myActionsMap.put(SystemStrings.str_hide, new ShowHideAction(false));
            myActionsMap.put(Str.create("unblockSpot"), new UnblockSpotAction());
            myActionsMap.put(SystemStrings.str_queueForWork, new QueueForWorkAction());
            myActionsMap.put(Str.create("sendAllCharacters"), new SendAllCharacters());
            myActionsMap.put(Str.create("sendCharacter"), new SendCharacter());
            myActionsMap.put(Str.create("forceMoveToDot"), new ForceMoveToDot());
            myActionsMap.put(Str.create("bindFeature"), new BindFeatureAction());
            myActionsMap.put(Str.create("unbindFeature"), new BindFeatureAction());
            myActionsMap.put(Str.create("writeBlackboard"), new WriteBlackboardAction());
            myActionsMap.put(Str.create("checkBlackboard"), new CheckBlackboardAction());
            myActionsMap.put(Str.create("checkLabel"), new CheckLabelAction());
            myActionsMap.put(Str.create("rotateBlackboardObjectToTargetDot"), new RotateBlackboardObjectToTargetDotAction());
            myActionsMap.put(Str.create("rotateToTarget"), new RotateToTargetAction());
            myActionsMap.put(Str.create("fireTriggerEvent"), new FireTriggerEventAction());
            myActionsMap.put(Str.create("fireEvent"), new FireEventAction());
            myActionsMap.put(Str.create("addLabel"), new AddLabelAction());
            myActionsMap.put(Str.create("removeLabel"), new RemoveLabelAction());
            myActionsMap.put(Str.create("playSound"), new PlaySoundAction());
            myActionsMap.put(Str.create("stopSound"), new PlaySoundAction());
            myActionsMap.put(Str.create("playIdleAnimation"), new PlayIdleAnimationAction());
            myActionsMap.put(Str.create("delay"), new DelayAction(0));
            myActionsMap.put(Str.create("random"), new RandomAction());
            myActionsMap.put(Str.create("addTweenEffect"), new AddTweenEffectAction());
            myActionsMap.put(Str.create("teleport"), new TeleportAction());
            myActionsMap.put(Str.create("addCheckmark"), new AddCheckmarkAction());
            myActionsMap.put(Str.create("removeCheckmark"), new RemoveCheckmarkAction());
            myActionsMap.put(Str.create("pushDestroy"), new PushDestroyObjectAction());
            myActionsMap.put(Str.create("popCreateObject"), new PopCreateObjectAction());
            myActionsMap.put(Str.create("addPart"), new AddPartAction());
            myActionsMap.put(Str.create("removePart"), new RemovePartAction());            
            myActionsMap.put(Str.create("doOnNearest"), new DoOnNearestAction());
            myActionsMap.put(Str.create("clearFOW"), new clearFOWAction());            
            myActionsMap.put(Str.create("changeBlackboardVariables"), new ChangeBlackboardVariables());
            myActionsMap.put(Str.create("trySpendAndDo"), new TrySpendAndDoAction());
        }


        public static void registerAction(Str name, ActionBase actionFabric)
        {
            myActionsMap.put(name, actionFabric);
        }

        public static ActionBase loadFromJson(JsonSerializer json)
        {
            Str name = json.getStr("action");
            ActionBase action = myActionsMap.get(name);

            if (action != null)
            {
                action = action.createInstance();
            }
            else
            {
                GameContext.getLogger(LogLevel.debug)?.log("red", "ActionFabric: cannot find action = " + name.String);
                action = new NoAction();
            }

            action.loadFromJson(json);
            action.setType(name);

            return action;
        }
    }
}
