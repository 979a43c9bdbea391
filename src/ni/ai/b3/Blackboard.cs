using System.Collections.Generic;
using Collections;
using EditorEvents;
using ni.game.gameresources.events;
using ni.utils.str;
using Tweening;

namespace ni.ai.b3
{
    /// <summary>
    ///     An entity's brain: the tree it runs (the root task), its variables, and the stack of the
    ///     nodes that are running, so that each think() resumes the running branch.
    /// </summary>
    public class Blackboard
    {
        public class StackEntry
        {
            public readonly Node myNode;
            public int myInt;
            public float myFloat;

            public StackEntry(Node node)
            {
                myNode = node;
            }
        }

        private readonly ForwardingEntity myEntity;
        private readonly KeyValueMap<Str, object> myVariables = new KeyValueMap<Str, object>();
        private readonly List<StackEntry> myCallStack = new List<StackEntry>();
        private Node myRootTask;
        private StackEntry myCurrentNode;
        private int myDepth;
        private bool myStackCleared;

        public Blackboard(ForwardingEntity entity, Node rootTask = null)
        {
            myEntity = entity;
            myRootTask = rootTask;
        }

        public void setRootTask(Node task)
        {
            myRootTask = task;
            clearCallStack();
        }

        /// <summary>One tick: resumes the running branch, or runs the root task from its start.</summary>
        public void think()
        {
            if (myRootTask != null)
            {
                myDepth = -1;
                myStackCleared = false;
                doChild(myRootTask);
            }
        }

        /// <summary>Runs a child node in its own stack entry, which is kept while the child is running.</summary>
        public NodeResult doChild(Node node)
        {
            StackEntry parent = myCurrentNode;
            myDepth++;
            if (myStackCleared)
            {
                myCurrentNode = new StackEntry(node);
            }
            else
            {
                if (myDepth < myCallStack.Count && myCallStack[myDepth].myNode != node)
                {
                    myCallStack.RemoveRange(myDepth, myCallStack.Count - myDepth);
                }
                if (myDepth == myCallStack.Count)
                {
                    myCallStack.Add(new StackEntry(node));
                }
                myCurrentNode = myCallStack[myDepth];
            }

            NodeResult result = node.doJob(myEntity, this);
            if (result != NodeResult.Running && !myStackCleared)
            {
                myCallStack.RemoveRange(myDepth, myCallStack.Count - myDepth);
            }
            myDepth--;
            myCurrentNode = parent;
            return result;
        }

        public StackEntry getCurrentNode()
        {
            return myCurrentNode;
        }

        /// <summary>Forgets the running branch: the rest of this tick keeps nothing, the next one starts from the root.</summary>
        public void clearCallStack()
        {
            myCallStack.Clear();
            myStackCleared = true;
        }

        public bool getBoolVar(Str name)
        {
            object value = myVariables.get(name);
            return value != null && (bool) value;
        }

        public void setBoolVar(Str name, bool value)
        {
            myVariables.set(name, value);
        }

        public string getStringVar(Str name)
        {
            return myVariables.get(name) as string;
        }

        public void setStringVar(Str name, string value)
        {
            myVariables.set(name, value);
        }

        /// <summary>Tells the listeners of the event router: an ActionEvent named by the signal.</summary>
        public void fireSignal(string signal)
        {
            GameContext.eventRouter.fireEvent(new ActionEvent(signal));
        }
    }
}
