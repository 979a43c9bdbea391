using System;
using ni.game.logic;

namespace ni.game.based
{
    /// <summary>
    ///     A task of a level, as its tasks panel shows it: the level trigger "levelTask.&lt;name&gt;", complete while the
    ///     trigger's condition holds. Its name is a locale key.
    /// </summary>
    public class Task
    {
        public delegate void TriggerEventDelegate(TriggerEvent evt);

        private string myName;
        private Trigger myTrigger;
        private bool myIsComplete;
        private TriggerEventDelegate myTriggerEventDelegates;
        private Action<bool> myOnChangeStateDelegates;

        public void init(string name, Trigger trigger)
        {
            myName = name;
            myTrigger = trigger;
            myIsComplete = isComplete();
            trigger.addTriggerEventDelegate(onTriggerEvent);
        }

        public bool isComplete()
        {
            return myTrigger.getCondition().check();
        }

        public string getLocalizedName()
        {
            return "%" + myName + "%";
        }

        public TriggerCondition getSubCondition(int index)
        {
            return myTrigger.getCondition().getSubCondition(index);
        }

        /// <summary>Hears each change of the task's variables.</summary>
        public void addTriggerEventDelegate(TriggerEventDelegate triggerEventDelegate)
        {
            myTriggerEventDelegates += triggerEventDelegate;
        }

        /// <summary>Hears the task becoming complete, or no longer complete.</summary>
        public void addOnChangeStateDelegate(Action<bool> onChangeStateDelegate)
        {
            myOnChangeStateDelegates += onChangeStateDelegate;
        }

        private void onTriggerEvent(TriggerEvent evt)
        {
            if (myTriggerEventDelegates != null)
                myTriggerEventDelegates(evt);
            bool isCompleteNow = isComplete();
            if (isCompleteNow != myIsComplete)
            {
                myIsComplete = isCompleteNow;
                if (myOnChangeStateDelegates != null)
                    myOnChangeStateDelegates(isCompleteNow);
            }
        }
    }
}
