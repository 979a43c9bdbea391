/*
 * Fills a level info popup for the last selected entity, using the features of that entity's
 * descriptor. The cost comes from the actor work feature, or from a buy feature marked to show
 * cost. The popup type decides between a not-enough line and a required line. For the required
 * type, the code also marks objects linked to each missing non-main resource with blue selectors
 * and records every role and name it marked. removeSelectorsFromNotEnoughObjects later clears
 * exactly those marks. The required type goes on to add lines for what returning to base provides,
 * for production, and for what the object becomes after work. onUpdateInformation returns how many
 * lines it filled.
 */
using System.Collections.Generic;
using Editor;
using Tweening;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.ui;
using ni.ui.controls;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;

namespace rescueteam.ui
{
    public class RescueTeamLevelInfoPopup : LevelInfoPopup
    {
        /// <summary>
        /// Role highlighted when a missing resource's toolshop switch variable is on.
        /// </summary>
        private static readonly Str str_toolshop1 = Str.create("toolshop1");

        /// <summary>
        /// Roles and object names marked with blue selectors. The lists stop the same role or name
        /// from being marked twice and say what to clear later.
        /// </summary>
        private readonly List<Str> _selectedObjectsRolesList = new List<Str>();
        private readonly List<Str> _selectedObjectsNamesList = new List<Str>();

        /// <summary>
        /// Clears the marks this class added, then empties both lists so the next fill starts with
        /// no recorded marks.
        /// </summary>
        protected override void removeSelectorsFromNotEnoughObjects()
        {
            base.removeSelectorsFromNotEnoughObjects();
            for (int i = 0; i < _selectedObjectsRolesList.Count; i++)
            {
                SetSelectorByObjName.removeSelectorsFromEntitiesWithRole(_selectedObjectsRolesList[i]);
            }
            _selectedObjectsRolesList.Clear();
            
            for (int i = 0; i < _selectedObjectsNamesList.Count; i++)
            {
                SetSelectorByObjName.removeSelectorsFromEntitiesWithName(_selectedObjectsNamesList[i]);
            }
            _selectedObjectsNamesList.Clear();
        }

        protected override int onUpdateInformation()
        {
            // Index of the next free line; its final value is the number of lines filled.
            int currentLine = 0;
            EntityBindings gameObjectEntity = myLastEntity.GetComponent<EntityBindings>(EntityBindings.index);

            // An entity without EntityBindings fills nothing and returns 0.
            if (gameObjectEntity != null)
            {
                // Actor work uses as, so a feature of another type gives null. Return-to-base uses
                // a direct cast, so a feature of another type would throw InvalidCastException.
                ActorWorkFeature actorWorkFeature = gameObjectEntity.myGameObjectDescriptor.getFeature(SystemStrings.str_actorWork) as ActorWorkFeature;
                ReturnToBaseFeature returnToBaseFeature =
                    (ReturnToBaseFeature)gameObjectEntity.myGameObjectDescriptor.getFeature(SystemStrings.str_returnedToBase);

                // Without its own return-to-base feature, the descriptor falls back to the one
                // linked from actor work.
                if (returnToBaseFeature == null && actorWorkFeature != null)
                {
                    returnToBaseFeature = (ReturnToBaseFeature)actorWorkFeature.getReturnedToBaseFeature();
                }

                List<CalcVarBase> cost = null;
                if (actorWorkFeature != null)
                {
                    cost = actorWorkFeature.getCost();
                }

                // A buy feature's cost is used only when actor work gave no cost and the feature
                // is flagged to show it.
                if (cost == null || cost.Count == 0)
                {
                    BuyObjectFeature buyObjectFeature =
                        gameObjectEntity.myGameObjectDescriptor.getFeature(SystemStrings.str_buyObject) as BuyObjectFeature;
                    if (buyObjectFeature != null && buyObjectFeature.showCostInInfoPopup)
                    {
                        cost = buyObjectFeature.getCost();
                    }
                }

                if (myType == LevelInfoPopupType.NotEnoughResourcesAndWorkers)
                {
                    fillLineNotEnoughResourcesAndWorkers(currentLine, cost, actorWorkFeature);

                    currentLine++;

                    // Clears marks left by an earlier required-type fill, since this type adds
                    // none of its own.
                    removeSelectorsFromNotEnoughObjects();
                }
                else if (myType == LevelInfoPopupType.RequiredResourcesAndWorkers)
                {
                    // The line shows when the filtered cost has entries or the work needs actor
                    // roles; the property pattern also treats a null list as empty.
                    List<CalcVarBase> cost2 = getFilteredCostList(cost);

                    if (cost2 is {Count: > 0} ||
                        (actorWorkFeature != null && actorWorkFeature.getActorRoles().Count > 0))
                    {
                        fillLineRequiredResourcesAndWorkers(currentLine, cost2, actorWorkFeature);
                        currentLine++;
                    }

                    // Marking works from the unfiltered cost, not the filtered list shown on the
                    // line.
                    if (cost != null && cost.Count > 0)
                    {
                        List<CalcVarBase> notEnoughResourcesList = getNotEnoughResourcesList(cost);
                        if (notEnoughResourcesList.Count > 0)
                        {
                            // Main resources are never marked; only other missing resources lead
                            // to objects on the map.
                            List<Str> mainResourcesNames = LogicHelper.getMainResourcesNames();
                            for (int i = 0; i < notEnoughResourcesList.Count; i++)
                            {
                                CalcVarBase var = notEnoughResourcesList[i];
                                if (!mainResourcesNames.Contains(var.getName()))
                                {
                                    // For a missing resource named X, the marks are role X, role
                                    // XBlocker, object name Xmen0 and role XMaroder. Role
                                    // toolshop1 is added as well when switch variable toolshop.X
                                    // is set.
                                    Str roleToFindObjects = var.getName();

                                    if (!_selectedObjectsRolesList.Contains(roleToFindObjects))
                                    {
                                        SetSelectorByObjName.addSelectorsToEntitiesWithRole(roleToFindObjects,
                                            SetSelectorByObjName.str_BlueSelector);
                                        _selectedObjectsRolesList.Add(roleToFindObjects);
                                    }
                                    
                                    roleToFindObjects = Str.create(var.getName() + "Blocker");
                                    if (!_selectedObjectsRolesList.Contains(roleToFindObjects))
                                    {
                                        SetSelectorByObjName.addSelectorsToEntitiesWithRole(roleToFindObjects,
                                            SetSelectorByObjName.str_BlueSelector);
                                        _selectedObjectsRolesList.Add(roleToFindObjects);
                                    }
                                    if (LogicHelper.checkSwitchVar(Str.create("toolshop." + var.getName().String)) && 
                                        !_selectedObjectsRolesList.Contains(str_toolshop1))
                                    {
                                        SetSelectorByObjName.addSelectorsToEntitiesWithRole(str_toolshop1,
                                            SetSelectorByObjName.str_BlueSelector);
                                        _selectedObjectsRolesList.Add(str_toolshop1);
                                    }
                                    Str nameToFindObject = Str.create(var.getName() + "men0");
                                    if (!_selectedObjectsNamesList.Contains(nameToFindObject))
                                    {
                                        SetSelectorByObjName.addSelectorsToEntitiesWithName(nameToFindObject,
                                            SetSelectorByObjName.str_BlueSelector);
                                        _selectedObjectsNamesList.Add(nameToFindObject);
                                    }

                                    roleToFindObjects = Str.create(var.getName() + "Maroder");
                                    if (!_selectedObjectsRolesList.Contains(roleToFindObjects))
                                    {
                                        SetSelectorByObjName.addSelectorsToEntitiesWithRole(roleToFindObjects,
                                            SetSelectorByObjName.str_BlueSelector);
                                        _selectedObjectsRolesList.Add(roleToFindObjects);
                                    }
                                }
                            }
                        }
                    }
                }

                // The description updates for every popup type, after the cost lines.
                BlackboardComponent label = myLastEntity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                updateDescription(label, actorWorkFeature, gameObjectEntity);

                // All lines below are filled only for the required type.
                if (myType == LevelInfoPopupType.RequiredResourcesAndWorkers)
                {
                    if (returnToBaseFeature != null && !returnToBaseFeature.HideInPopup)
                    {
                        // The provides line comes from the return-to-base change-variables action.
                        // That action is cast directly to ChangeVariablesAction.
                        ActionBase actionChange = returnToBaseFeature.getActionByType(SystemStrings.str_changeVariables);
                        if (actionChange != null)
                        {
                            List<CalcVarBase> variables = ((ChangeVariablesAction)actionChange).myVariables;
                            if (variables.Count > 0)
                            {
                                List<CalcVarBase> variablesToShow = new List<CalcVarBase>();
                                for (int i = 0; i < variables.Count; i++)
                                {
                                    // Variables tagged as level logic resources are left off the
                                    // provides line.
                                    if (!GameContext.logicManager.isVariableTagged(variables[i].getName(),
                                            SystemStrings.str_levelLogicResource))
                                    {
                                        variablesToShow.Add(variables[i]);
                                    }
                                }

                                if (variablesToShow.Count > 0)
                                {
                                    NITextContainer label2 = getLabel(currentLine);
                                    // Uses the feature's presentation name as the label, or the
                                    // %resources_provides% key when it has none.
                                    if (!string.IsNullOrEmpty(returnToBaseFeature.getPresentationName()))
                                    {
                                        label2.Text.setText(returnToBaseFeature.getPresentationName(), "");
                                    }
                                    else
                                    {
                                        label2.Text.setText("%resources_provides%", "");
                                    }

                                    label2.applyAlignment();

                                    FormattedLine line = getLine(currentLine);
                                    for (int i = 0; i < variablesToShow.Count; i++)
                                    {
                                        CalcVarBase calcVarBase = variablesToShow[i];
                                        line.addIcon(calcVarBase);

                                        float valueFloat = TypeConvert.asFloat(calcVarBase.getValue());
                                        // float.ToString uses the current culture, so 2.5 may show
                                        // as 2.5 or 2,5.
                                        line.addText(valueFloat.ToString(), str_Green);
                                    }

                                    currentLine++;
                                }
                            }
                        }
                    }

                    // Production and item production/autoproduction lines are checked separately,
                    // so a descriptor with both features can add two lines.
                    if (gameObjectEntity.myGameObjectDescriptor.getFeature(SystemStrings.str_productionFeature) != null)
                    {
                        if (fillResourcesProvidesLine(currentLine, (ProductionFeature)gameObjectEntity.myGameObjectDescriptor.getFeature(SystemStrings.str_productionFeature)))
                        {
                            currentLine++;
                        }
                    }

                    if (gameObjectEntity.myGameObjectDescriptor.getFeature(SystemStrings.str_itemProduction) != null ||
                        gameObjectEntity.myGameObjectDescriptor.getFeature(SystemStrings.str_autoproduction) != null)
                    {
                        if (fillResourcesProvidesLineOLD(currentLine, gameObjectEntity.myGameObjectDescriptor))
                        {
                            currentLine++;
                        }
                    }

                    if (actorWorkFeature != null)
                    {
                        ChangeMeshAnimator changeMeshAnimator =
                            actorWorkFeature.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator) as
                                ChangeMeshAnimator;
                        if (changeMeshAnimator != null)
                        {
                            // Builds the descriptor of what the object becomes after work: for
                            // descriptor house, sequence 2 and object name a, the key is
                            // house#2$a. Without an object name it is house#2.
                            string targetGameObjDescrName = gameObjectEntity.myGameObjectDescriptor.getName().String + "#" +
                                                            changeMeshAnimator.getSequence();
                            if (!string.IsNullOrEmpty(gameObjectEntity.myGameObjectDescriptor.getObjName()))
                            {
                                targetGameObjDescrName += "$" + gameObjectEntity.myGameObjectDescriptor.getObjName();
                            }

                            GameObjectDescriptor targetGameObjDescr =
                                GameContext.gameObjectDescriptorManager.getGameObjectDescriptor(Str.create(targetGameObjDescrName));
                            if (targetGameObjDescr != null)
                            {
                                // Each of the three fillers adds a line only when it returns true,
                                // so zero to three lines can follow.
                                if (fillWillProvideLineTrader(currentLine, targetGameObjDescr))
                                {
                                    currentLine++;
                                }

                                if (fillWillProvideLine(currentLine, targetGameObjDescr))
                                {
                                    currentLine++;
                                }
                                if (fillWillProvideLineOLD(currentLine, targetGameObjDescr))
                                {
                                    currentLine++;
                                }
                            }
                        }
                    }
                }
            }

            return currentLine;
        }
    }
}
