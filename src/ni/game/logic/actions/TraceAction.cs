/*
 * Logs through Unity's Debug.Log when the entity passes the action's conditions.
 */
using Audio;
using EditorEvents;
using ni.game.logic.features;
using ni.serialization;
using UnityEngine;

namespace ni.game.logic.actions
{
    /// <summary>Writes its text to the log.</summary>
    public class TraceAction : ActionBase
    {
        private string myText;

        public TraceAction(string text)
        {
            myText = text;
        }

        public override ActionBase createInstance()
        {
            // The copy keeps the text given at construction; loading may then replace it.
            return new TraceAction(myText);
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            // The current text is the default, so without a "text" key the constructor's text
            // stays.
            myText = actionJson.getString("text", myText);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                Debug.Log(myText);
            }
            complete();
        }
    }
}
