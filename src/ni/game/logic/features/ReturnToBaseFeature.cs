/*
 * Shows labels on an entity for the variables this feature's change-variables action affects, and
 * takes them away again. Binding adds a label and fires AddLabelActionEvent for each variable not
 * tagged as a resource, unless hideInPopup is set. Unbinding removes labels for the same variables
 * regardless of hideInPopup.
 */
using Editor;
using EditorEvents;
using Tweening;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils;
using ni.utils.calc;
using ni.utils.str;
using System.Collections.Generic;
using UnityEngine;

namespace ni.game.logic.features
{
    public class ReturnToBaseFeature : FeatureBase
    {
        private bool hideInPopup;
        public bool HideInPopup { get { return hideInPopup; } }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            hideInPopup = json.getBool("hideInPopup", false);
        }

        public override void bind(ForwardingEntity entity)
        {
            base.bind(entity);

            if (!hideInPopup)
            {
                changeLabels(entity, true);
            }
        }

        public override void unbind(ForwardingEntity entity)
        {
            base.unbind(entity);

            changeLabels(entity, false);
        }

        /// <summary>
        /// Resource-tagged variables are skipped in both directions, and an entity without a
        /// LabelComponent is left untouched. Removal fires no event, whereas each added label is
        /// announced.
        /// </summary>
        private void changeLabels(ForwardingEntity entity, bool addLabel)
        {
            // The variable list comes from this feature's change-variables action, so the labels
            // track exactly what that action changes.
            List<CalcVarBase> variables = ((ChangeVariablesAction)getActionByType(SystemStrings.str_changeVariables)).myVariables;

            LabelComponent labelComponent = entity.GetComponent<LabelComponent>(LabelComponent.index);

            if (labelComponent != null)
            {
                if (addLabel)
                {
                    for (int i = 0; i < variables.Count; i++)
                    {
                        Str variableName = variables[i].getName();
                        if (!GameContext.logicManager.isVariableTagged(variableName, SystemStrings.str_resource))
                        {
                            labelComponent.AddLabel(variableName);
                            GameContext.eventRouter.fireEvent(new AddLabelActionEvent(variableName, entity));
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < variables.Count; i++)
                    {
                        Str variableName = variables[i].getName();
                        if (!GameContext.logicManager.isVariableTagged(variableName, SystemStrings.str_resource))
                        {
                            labelComponent.RemoveLabel(variables[i].getName());
                        }
                    }
                }
            }
        }
    }
}
