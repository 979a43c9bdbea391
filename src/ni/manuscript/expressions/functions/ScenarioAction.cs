/*
 * Scenario data names a scene object and a method. execute finds the GameObject by that name,
 * takes its BaseObject component and calls the method by reflection, but only if the method
 * carries ScenarioActionAttribute. The command keeps no state between runs and always reports
 * done, so the scenario moves on even when the call cannot be made.
 */
using System.Reflection;
using ni.game.based;
using ni.serialization;
using Tweening;
using UnityEngine;

namespace ni.manuscript.expressions.functions
{
    /// <summary>Calls the "method" marked [ScenarioAction] of the scene object named "object"; done at once.</summary>
    public class ScenarioAction : IManuscriptExpression
    {
        private string myLabel;
        private string myObjectName;
        private string myMethodName;

        public bool execute(Manuscript script, float deltaTime)
        {
            GameObject gameObject = GameObject.Find(myObjectName);
            BaseObject target = gameObject != null ? gameObject.GetComponent<BaseObject>() : null;
            // GetMethod with an empty type list finds only a public method without parameters;
            // overloads that take parameters are not matched.
            MethodInfo method = target != null ? target.GetType().GetMethod(myMethodName, System.Type.EmptyTypes) : null;
            // With inherit true, the attribute also counts when it sits on the overridden
            // declaration in a base class.
            if (method == null || !method.IsDefined(typeof(ScenarioActionAttribute), true))
            {
                // A missing object, component, method or attribute is only logged, and nothing is
                // logged when there is no error logger.
                GameContext.getLogger(LogLevel.error)?.logError("red", "No scenario action " + myMethodName + " of " + myObjectName);
                return true;
            }
            // An exception thrown inside the method comes out of Invoke wrapped in a
            // TargetInvocationException and leaves execute.
            method.Invoke(target, null);
            return true;
        }

        public string getCommand()
        {
            return "scenarioAction";
        }

        public string getLabel()
        {
            return myLabel;
        }

        public IManuscriptExpression create()
        {
            return new ScenarioAction();
        }

        public IManuscriptExpression clone()
        {
            return (IManuscriptExpression)MemberwiseClone();
        }

        public void clear()
        {
        }

        public void serialize(JsonSerializer serializer)
        {
            serializer.add("command", getCommand());
            serializer.add("label", myLabel);
            serializer.add("object", myObjectName);
            serializer.add("method", myMethodName);
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myLabel = serializer.getString("label");
            myObjectName = serializer.getString("object");
            myMethodName = serializer.getString("method");
        }
    }
}
