/*
 * Triggers share one static pending list: a variable listener or startListen puts a trigger on it,
 * and syncCheckTriggers empties it and has each queued trigger check itself. check reports each
 * sub-condition that changed since the last check, then fires completion only when the whole
 * condition goes from not holding to holding. Listeners attach to the sub-conditions that exist
 * when startListen runs, so unSerialize has to come first.
 */
using System;
using System.Collections.Generic;
using ni.game.based;
using ni.serialization;
using Tweening;

namespace ni.game.logic
{
    /// <summary>
    ///     Watches a condition over logic variables: the "conditions" of its description ({"var", "op", "value"}) all
    ///     holding. The changes of their variables are weighed once a frame (syncCheckTriggers): a TriggerEvent tells each
    ///     change, and when the condition comes to hold a TriggerCompletedEvent fires the trigger's "action" with its
    ///     parameter. A trigger that is not repeatable stops listening once fired.
    /// </summary>
    public class Trigger
    {
        /// <summary>
        /// Triggers waiting for the next syncCheckTriggers, shared by all instances; each is held
        /// once, as every add is guarded by Contains.
        /// </summary>
        private static readonly List<Trigger> myTriggersToCheck = new List<Trigger>();

        private readonly LogicManager myLogicManager;
        private readonly bool myIsRepeatable;
        private readonly List<TriggerCondition> myChangedConditions = new List<TriggerCondition>();
        private readonly List<ulong> myListenerIds = new List<ulong>();
        private Task.TriggerEventDelegate myTriggerEventDelegates;
        private string myAction;
        private object myParameter;
        /// <summary>
        /// Starts as an empty group, which holds: a trigger listened to without unSerialize fires
        /// at its first check.
        /// </summary>
        private TriggerCondition myCondition = new TriggerCondition(new List<TriggerCondition>());
        private bool myIsListening;
        /// <summary>
        /// Whether the condition held at the last check; completion fires only when this goes from
        /// false to true.
        /// </summary>
        private bool myIsHeld;

        public Trigger(LogicManager logicManager, bool isRepeatable)
        {
            myLogicManager = logicManager;
            myIsRepeatable = isRepeatable;
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myAction = serializer.getString("action");
            // Without the key, a parameter set earlier by setParameter stays.
            if (serializer.hasKey("parameter"))
                myParameter = serializer.getString("parameter");

            List<TriggerCondition> conditions = new List<TriggerCondition>();
            JsonSerializer.Array array = serializer.getArray("conditions");
            // A missing array gives an empty group. Each item becomes a leaf; an unknown op throws
            // ParseException from TriggerCondition.
            for (int i = 0; array != null && i < array.size(); i++)
            {
                JsonSerializer item = array.getItem(i);
                conditions.Add(new TriggerCondition(myLogicManager.getVariable(item.getStr("var")), item.getString("op"),
                    (IComparable)item.getValue("value")));
            }
            myCondition = new TriggerCondition(conditions);
        }

        public void setParameter(object parameter)
        {
            myParameter = parameter;
        }

        public string getAction()
        {
            return myAction;
        }

        public TriggerCondition getCondition()
        {
            return myCondition;
        }

        /// <summary>Hears the trigger's changes before the event router does.</summary>
        public void addTriggerEventDelegate(Task.TriggerEventDelegate triggerEventDelegate)
        {
            myTriggerEventDelegates += triggerEventDelegate;
        }

        /// <summary>Listens to the condition's variables; the condition is weighed at the next check as it stands.</summary>
        public void startListen()
        {
            if (myIsListening)
                return;
            myIsListening = true;
            // Reset so that a condition which already holds fires at the first check; each
            // sub-condition is marked changed so that check reports all of them once.
            myIsHeld = false;
            for (int i = 0; i < myCondition.getSubConditionsCount(); i++)
            {
                TriggerCondition condition = myCondition.getSubCondition(i);
                // Ids go in sub-condition order; stopListen relies on id i belonging to
                // sub-condition i.
                myListenerIds.Add(condition.getCalcVar().addValueListener((calcVar, oldValue, newValue) => onChange(condition)));
                myChangedConditions.Add(condition);
            }
            if (!myTriggersToCheck.Contains(this))
                myTriggersToCheck.Add(this);
        }

        public void stopListen()
        {
            for (int i = 0; i < myListenerIds.Count; i++)
            {
                myCondition.getSubCondition(i).getCalcVar().removeValueListener(myListenerIds[i]);
            }
            myListenerIds.Clear();
            myChangedConditions.Clear();
            myTriggersToCheck.Remove(this);
            myIsListening = false;
        }

        /// <summary>Weighs the triggers whose variables changed since the last call; called once a frame.</summary>
        public static void syncCheckTriggers()
        {
            if (myTriggersToCheck.Count == 0)
                return;
            // Copied and cleared first: a trigger whose variables change while the events below
            // are handled lands in the list for the next call, not in this loop.
            Trigger[] triggers = myTriggersToCheck.ToArray();
            myTriggersToCheck.Clear();
            for (int i = 0; i < triggers.Length; i++)
            {
                triggers[i].check();
            }
        }

        private void onChange(TriggerCondition condition)
        {
            // Several changes of one variable between checks give a single TriggerEvent for it.
            if (!myChangedConditions.Contains(condition))
                myChangedConditions.Add(condition);
            if (!myTriggersToCheck.Contains(this))
                myTriggersToCheck.Add(this);
        }

        private void check()
        {
            // A trigger stopped after it was queued is skipped.
            if (!myIsListening)
                return;
            TriggerCondition[] changed = myChangedConditions.ToArray();
            myChangedConditions.Clear();
            for (int i = 0; i < changed.Length; i++)
            {
                TriggerEvent evt = new TriggerEvent(myAction, myCondition, changed[i]);
                if (myTriggerEventDelegates != null)
                    myTriggerEventDelegates(evt);
                GameContext.eventRouter.fireEvent(evt);
            }

            // Example for coins >= 10: coins 8 to 12 gives a TriggerEvent and completion; 12 to 15
            // gives only a TriggerEvent; 15 to 5 and then to 11 completes again if repeatable.
            bool isHeld = myCondition.check();
            if (isHeld && !myIsHeld)
            {
                // Listening stops before the event fires, so variable changes made by its handlers
                // no longer queue this trigger.
                if (!myIsRepeatable)
                    stopListen();
                GameContext.eventRouter.fireEvent(new TriggerCompletedEvent(myAction, myParameter));
            }
            myIsHeld = isHeld;
        }
    }
}
