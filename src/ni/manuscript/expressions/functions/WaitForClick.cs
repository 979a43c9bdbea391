using ni.serialization;
using UnityEngine;

namespace ni.manuscript.expressions.functions
{
    /// <summary>Done at a click of the left mouse button after the frame the wait began in.</summary>
    public class WaitForClick : IManuscriptExpression
    {
        /// <summary>Off while the pointer is over a control whose clicks must not end the wait.</summary>
        public static bool isWaitingAllowed = true;

        private string myLabel;
        private bool myIsWaiting;

        public bool execute(Manuscript script, float deltaTime)
        {
            if (!myIsWaiting)
            {
                myIsWaiting = true;
                return false;
            }
            return isWaitingAllowed && Input.GetMouseButtonDown(0);
        }

        public string getCommand()
        {
            return "waitForClick";
        }

        public string getLabel()
        {
            return myLabel;
        }

        public IManuscriptExpression create()
        {
            return new WaitForClick();
        }

        public IManuscriptExpression clone()
        {
            return (IManuscriptExpression)MemberwiseClone();
        }

        public void clear()
        {
            myIsWaiting = false;
        }

        public void serialize(JsonSerializer serializer)
        {
            serializer.add("command", getCommand());
            serializer.add("label", myLabel);
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myLabel = serializer.getString("label");
        }
    }
}
