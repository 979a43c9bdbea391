/*
 * Shows a hover popup above a game entity listing what working with it costs and what it yields.
 * Event handlers pick the entity and call showPopup or hidePopup, which go through PopupTiming.
 * The show callback starts a periodic job, and each update (updatePopupInfo) clears the pooled
 * rows, refills them via onUpdateInformation and its fill helpers, then sets the title and
 * description, lays out and repositions. Resources or worker roles that are short get selectors on
 * labelled entities; the labels go in a static list so hidePopup can remove those selectors.
 */
using System;
using System.Collections.Generic;
using Audio;
using Editor;
using EditorEvents;
using EditorEvents2;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.ui.alignment;
using ni.ui.controls;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;

// @cond UseNamespace="ni.ui"
namespace ni.ui
{
	/// <summary>
	/// Rows are pooled: getLine and getLabel grow myLines and myLabels on demand and never shrink
	/// them, so index i of both lists forms one row (label on the left, formatted line on the
	/// right). Subclasses can override onUpdateInformation, fillLineRequiredResourcesAndWorkers and
	/// addSpecialHighlight to change the rows.
	/// </summary>
	public class LevelInfoPopup : NIContainer
	{
		public LevelInfoPopup()
		{
		}

		private NIContainer myContent;
		private NIContainer myLinesContainer;
		private NIContainer myLabelsContainer;
		private NITextContainer myTitleHolder;
		private NITextContainer myDescriptorHolder;
		private NIContainer myContentHolder;
		private ScheduledJob myFunctionJobTryUpdate;
		private NIContainer topLeft;
		private NIContainer contentMinSize;
		private NIContainer rightBottom;
		/// <summary>
		/// While true, non-forced reposition calls are ignored; set in showPopup and cleared in the
		/// show callback once the content has been built.
		/// </summary>
		private bool myRepositionLock;
		/// <summary>
		/// Entity the popup describes; set in showPopup and read by every update. A null value
		/// makes clearPopup stop updatePopupInfo early.
		/// </summary>
		protected ForwardingEntity myLastEntity;
		/// <summary>
		/// Explicit anchor passed to showPopup. The default (zero) vector means "use the entity's
		/// transform position" in getLastEntityPosition.
		/// </summary>
		private Vector3 myLastEntityPosition;
		protected TextObjectTMP myDescriptionTextObject;
		protected Str myDescription;

		protected Multiline myMultilineBack;

		private ScheduledJob myUpdateInfoPopupJob;

		/// <summary>
		/// Gate checked by showPopup and showNow; written by level load, gameplay pause and the
		/// tutorial variable listener, whichever fired last.
		/// </summary>
		private bool myIsShowEnabled;
		/// <summary>
		/// True only between a play-mode LevelLoadedEvent and the next unload; most entity event
		/// handlers do nothing while it is false.
		/// </summary>
		private bool myListenEvents = false;

		/// <summary>
		/// Row pools; entries are created by getLine/getLabel and reused on every refresh rather
		/// than destroyed.
		/// </summary>
		private readonly List<FormattedLine> myLines = new List<FormattedLine>();
		private readonly List<NITextContainer> myLabels = new List<NITextContainer>();
		private PopupTiming myPopupTiming;

		/// <summary>
		/// Chooses which rows onUpdateInformation builds; reset to RequiredResourcesAndWorkers on
		/// hover and recomputed by setPopupType on click.
		/// </summary>
		public LevelInfoPopupType myType = LevelInfoPopupType.RequiredResourcesAndWorkers;

		private static readonly Str str_timeWordLocale = Str.create("%seconds%");
		private static readonly Str str_tradetent = Str.create("tradetent");

		/// <summary>
		/// Static, so shared by every popup instance: labels that currently have a selector added
		/// by highlighObjectWithLabel, kept to avoid adding one twice and to remove them all on
		/// hide.
		/// </summary>
		private static readonly List<Str> _selectedObjectsLabesList = new List<Str>();

		#region Text styles
		private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
		public static readonly Str str_Green = Str.create("BrushtypeSemiboldNormalGreen32_OutlineDarkBrown");
		private static readonly Str str_Red = Str.create("BrushtypeSemiboldNormalRed32_OutlineRed");
		private static readonly Str str_DescriptionStyle = Str.create("BrushtypeSemiboldBoldBrown27");
		private static readonly NITextAlignmentOptions descriptionTextAlignment = NITextAlignmentOptions.Center;
		private static readonly Str str_LabelStyle = Str.create("BrushtypeSemiboldBoldDarkBlue27");
		#endregion

		/// <summary>
		/// Full refresh, run from the show callback, the periodic updater and the debounced click
		/// job. Lines are cleared before updateInformation so fill helpers append to empty rows;
		/// labels are overwritten or blanked inside updateInformation instead.
		/// </summary>
		private void updatePopupInfo()
		{
			if (clearPopup())
			{
				return;
			}

			for (int i = 0; i < myLines.Count; i++)
			{
				myLines[i].clear();
			}

			updateInformation();

			myTitleHolder.Text.setText(EntityUtils.getLocalizedName(myLastEntity), "");
			myTitleHolder.applyAlignment();

			// updateDescription may store null from a feature or descriptor; substituting
			// Str.Empty keeps the .String access below from failing.
			if (myDescription == null)
			{
				myDescription = Str.Empty;
			}

			myDescriptorHolder.Text.setText(myDescription.String, "");
			myDescriptorHolder.applyAlignment();

			// layout must run after all text is set so sizes are current; reposition is forced
			// because the window size may have changed.
			layout();
			reposition(true);
		}

		/// <summary>
		/// Places the popup centred horizontally over the entity and above its top. Example: entity
		/// x 10, window width 4 gives a left edge of 8 before clamping to the camera's visible
		/// area.
		/// </summary>
		public void reposition(bool force = false)
		{
			if (!force && myRepositionLock)
				return;

			ObjectTransform v = myLastEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
			if (v != null)
			{
				Vector3 pos = getLastEntityPosition();
				Bounds aabb;
				// If the object has hotzone parts, only their bounds are used, so the height
				// follows the hotzone rather than the whole model.
				if (v.GetBaseObject().hasPartType(PartTypeEnum.hotzone))
				{
					aabb = v.GetBaseObject().calculateMaxAABBForPartType(PartTypeEnum.hotzone);
				}
				else
				{
					aabb = v.GetBaseObject().calculateMaxAABB();
				}

				// Vertical placement adds the bounds' top and the window height to the entity's y,
				// so the popup's reference point sits one window height above the bounds top;
				// clampY then caps it at the camera's top edge.
				float y = pos.y + aabb.max.y + getWindowHeight();
				transform.position = new Vector3(clampX(pos.x - getWindowWidth() / 2), clampY(y), transform.position.z);
				// Mirrors the new local position into the transform data component so it matches
				// the transform just set.
				TransformDataComponent.SetPosition(transform.localPosition);
			}
		}

		/// <summary>
		/// Removes the selectors added while showing shortfalls and empties the shared label list;
		/// called from hidePopup on every hide request, forced or not.
		/// </summary>
		protected virtual void removeSelectorsFromNotEnoughObjects()
		{
			for (int i = 0; i < _selectedObjectsLabesList.Count; i++)
			{
				SetSelectorByObjName.removeSelectorsFromEntitiesWithLabel(_selectedObjectsLabesList[i]);
			}

			_selectedObjectsLabesList.Clear();
		}

		/// <summary>
		/// onUpdateInformation returns how many rows it filled; every label from that index on is
		/// blanked so rows left over from a longer earlier state show no text.
		/// </summary>
		private void updateInformation()
		{
			for (var i = onUpdateInformation(); i < myLabels.Count; i++)
			{
				var label = myLabels[i];
				label.Text.setText(string.Empty, "");
				label.applyAlignment();
			}
		}

		/// <summary>
		/// Builds the rows for myLastEntity and returns the count of rows filled, which is also the
		/// next free row index. Each fill helper receives the current count as its row index and
		/// the count is bumped only when the helper reports it wrote something. Without
		/// EntityBindings it returns 0 and touches nothing, not even the description.
		/// </summary>
		protected virtual int onUpdateInformation()
		{
			int filledLines = 0;

			EntityBindings n = myLastEntity.GetComponent<EntityBindings>(EntityBindings.index);
			if (n != null)
			{
				BlackboardComponent l = myLastEntity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

				ActorWorkFeature actorWorkFeature = n.myGameObjectDescriptor.getFeature(SystemStrings.str_actorWork) as ActorWorkFeature;
				// When the blackboard holds the feature's unbind key, the actor work feature is
				// dropped, so no worker or work cost rows and no "will provide" rows are shown for
				// it.
				if (actorWorkFeature != null && l != null && l.myBlackboard.containsKey(actorWorkFeature.unbindKey))
				{
					actorWorkFeature = null;
				}

				// A direct cast, so the descriptor's returnedToBase feature must be a
				// ReturnToBaseFeature if present; failing that, the one linked from the actor work
				// feature is used.
				ReturnToBaseFeature returnedToBaseFeature = (ReturnToBaseFeature)n.myGameObjectDescriptor.getFeature(SystemStrings.str_returnedToBase);
				if (returnedToBaseFeature == null && null != actorWorkFeature)
				{
					returnedToBaseFeature = (ReturnToBaseFeature)actorWorkFeature.getReturnedToBaseFeature();
				}

				List<CalcVarBase> costList = null;
				if (null != actorWorkFeature)
				{
					costList = actorWorkFeature.getCost();
				}

				// Cost comes from actor work; only when that yields nothing does a buy-object
				// feature supply it, and only if it asks to show cost in this popup.
				if ((costList == null) || (costList.Count == 0))
				{
					BuyObjectFeature boFeature = n.myGameObjectDescriptor.getFeature(SystemStrings.str_buyObject) as BuyObjectFeature;
					if (boFeature != null && boFeature.showCostInInfoPopup)
					{
						costList = boFeature.getCost();
					}
				}

				// The not-enough variant always occupies row 0, even if nothing turns out to be
				// missing; its line may then be empty while the label still shows.
				if (myType == LevelInfoPopupType.NotEnoughResourcesAndWorkers)
				{
					fillLineNotEnoughResourcesAndWorkers(filledLines, costList, actorWorkFeature);
					filledLines++;
				}
				else if (myType == LevelInfoPopupType.RequiredResourcesAndWorkers)
				{
					// Resources tagged invisible are dropped before display; the row is written
					// only if visible cost or at least one worker role remains.
					List<CalcVarBase> costListWithoutInvisibleResources = getFilteredCostList(costList);
					if ((costListWithoutInvisibleResources != null && costListWithoutInvisibleResources.Count > 0) ||
						(actorWorkFeature != null && actorWorkFeature.getActorRoles().Count > 0))
					{
						fillLineRequiredResourcesAndWorkers(filledLines, costListWithoutInvisibleResources, actorWorkFeature);
						filledLines++;
					}
				}

				// Description is refreshed for every popup type, including NotEnoughSpecialValues,
				// which gets no resource rows at all.
				updateDescription(l, actorWorkFeature, n);
				// Provides and "will provide" rows are built only for RequiredResourcesAndWorkers.
				if (myType == LevelInfoPopupType.RequiredResourcesAndWorkers)
				{
					// Shows what the object gives back on returning to base: each changed
					// variable's icon plus its value in green, under the feature's own
					// presentation name or the generic "provides" label when that name is empty.
					if (returnedToBaseFeature != null && !returnedToBaseFeature.HideInPopup)
					{
						ActionBase action = returnedToBaseFeature.getActionByType(SystemStrings.str_changeVariables);
						if (action != null)
						{
							List<CalcVarBase> fs = ((ChangeVariablesAction)action).myVariables;
							if (fs.Count > 0)
							{
								NITextContainer label = getLabel(filledLines);
								if (!string.IsNullOrEmpty(returnedToBaseFeature.getPresentationName()))
								{
									label.Text.setText(returnedToBaseFeature.getPresentationName(), "");
								}
								else
								{
									label.Text.setText("%resources_provides%", "");
								}

								label.applyAlignment();

								FormattedLine line = getLine(filledLines);
								for (int i = 0; i < fs.Count; i++)
								{
									CalcVarBase item = fs[i];
									line.addIcon(item);
									float value = TypeConvert.asFloat(item.getValue());
									line.addText(value.ToString(), str_Green);
								}

								filledLines++;
							}
						}
					}

					// The looked-up feature is cast directly to ProductionFeature, so that name
					// must map to that type.
					if (n.myGameObjectDescriptor.getFeature(SystemStrings.str_productionFeature) != null)
					{
						if (fillResourcesProvidesLine(filledLines, (ProductionFeature)n.myGameObjectDescriptor.getFeature(SystemStrings.str_productionFeature)))
							filledLines++;
					}

					// Older-style feature pair; fillResourcesProvidesLineOLD reads the running
					// timers from the entity for these.
					if (n.myGameObjectDescriptor.getFeature(SystemStrings.str_itemProduction) != null ||
						n.myGameObjectDescriptor.getFeature(SystemStrings.str_autoproduction) != null)
					{
						if (fillResourcesProvidesLineOLD(filledLines, n.myGameObjectDescriptor))
						{
							filledLines++;
						}
					}

					if (actorWorkFeature != null)
					{
						// Looks up the descriptor of the state the object changes into before
						// work, to preview what it will offer afterwards. The key is the
						// descriptor name, "#", the animator sequence, and "$" plus the obj name
						// when one exists; e.g. name "hut", sequence "work1", obj name "a" gives
						// "hut#work1$a".
						ChangeMeshAnimator targetAction = actorWorkFeature.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator) as ChangeMeshAnimator;
						if (targetAction != null)
						{
							string targetMeshName = n.myGameObjectDescriptor.getName().String + "#" + targetAction.getSequence();

							if (string.IsNullOrEmpty(n.myGameObjectDescriptor.getObjName()) == false)
							{
								targetMeshName = targetMeshName + "$" + n.myGameObjectDescriptor.getObjName();
							}

							GameObjectDescriptor targetDescriptor = GameContext.gameObjectDescriptorManager.getGameObjectDescriptor(Str.create(targetMeshName));
							if (targetDescriptor != null)
							{
								// The three "will provide" helpers are tried in order, each on the
								// next free row if the previous one wrote, so up to three rows may
								// come from the target descriptor.
								if (fillWillProvideLineTrader(filledLines, targetDescriptor))
								{
									filledLines++;
								}

								if (fillWillProvideLine(filledLines, targetDescriptor))
								{
									filledLines++;
								}

								if (fillWillProvideLineOLD(filledLines, targetDescriptor))
								{
									filledLines++;
								}
							}
						}
					}
				}
			}

			return filledLines;
		}

		/// <summary>
		/// Writes the "required" row: visible costs and worker roles are collected as LineItems,
		/// sorted by the game's resource order, then appended to the line. Short items are red and
		/// get highlighted, the others are green; both show the full required amount, not the
		/// shortfall.
		/// </summary>
		protected virtual void fillLineRequiredResourcesAndWorkers(int filledLines, List<CalcVarBase> costListWithoutInvisibleResources, ActorWorkFeature actorWorkFeature)
		{
			NITextContainer label = getLabel(filledLines);
			label.Text.setText("%resources_required%", "");
			label.applyAlignment();
			List<LineItem> lineItemList = new List<LineItem>();
			FormattedLine line = getLine(filledLines);
			if (costListWithoutInvisibleResources != null && costListWithoutInvisibleResources.Count > 0)
			{
				addCostItems(costListWithoutInvisibleResources, lineItemList);
			}

			if ((actorWorkFeature != null) && (actorWorkFeature.getActorRoles().Count > 0))
			{
				addActorItems(actorWorkFeature, lineItemList);
			}

			addToLine(line, lineItemList);
		}

		/// <summary>
		/// Writes the "not enough" row showing only shortfalls in red: missing resource amounts
		/// first (invisible ones filtered), then missing workers per role. costList may be null;
		/// getNotEnoughResourcesList returns an empty list then.
		/// </summary>
		protected void fillLineNotEnoughResourcesAndWorkers(int filledLines, List<CalcVarBase> costList, ActorWorkFeature actorWorkFeature)
		{
			NITextContainer label = getLabel(filledLines);
			label.Text.setText("%resources_not_enought%", "");
			label.applyAlignment();
			FormattedLine line = getLine(filledLines);

			List<CalcVarBase> missingResourcesList = getNotEnoughResourcesList(costList);
			addMissingCostInfoToLine(missingResourcesList, line);
			if (actorWorkFeature != null)
			{
				addMissingActorsInfoToLine(actorWorkFeature, line);
			}
		}

		/// <summary>
		/// Priority: a description text on the entity's blackboard wins; otherwise actor work
		/// supplies it (its special description when the popup is in the NotEnoughSpecialValues
		/// state); otherwise the object descriptor's own description is used.
		/// </summary>
		protected void updateDescription(BlackboardComponent bb, ActorWorkFeature actorWorkFeature, EntityBindings gameObjectDescriptorComponent)
		{
			if (bb != null && bb.myBlackboard.get(SystemStrings.str_descriptionText) != null)
			{
				myDescription = (Str) bb.myBlackboard.get(SystemStrings.str_descriptionText);
				return;
			}

			if (actorWorkFeature != null)
			{
				if (myType == LevelInfoPopupType.NotEnoughSpecialValues)
					myDescription = actorWorkFeature.getSpecialDescription();
				else
					myDescription = actorWorkFeature.getDescription();
			}
			else
			{
				myDescription = gameObjectDescriptorComponent.myGameObjectDescriptor.getDescription();
			}
		}

		/// <summary>
		/// Highlighting applies only to variables not tagged as resources. Entities labelled with
		/// the variable name get a selector, the trade tent also gets one when the switch variable
		/// "trader.&lt;name&gt;" is on, and then the subclass hook runs.
		/// </summary>
		private void highlightMissingRes(CalcVarBase resVar)
		{
			Str varName = resVar.getName();
			if (!GameContext.logicManager.isVariableTagged(varName, SystemStrings.str_resource))
			{
				highlighObjectWithLabel(varName);

				//highlighting
				if (LogicHelper.checkSwitchVar(Str.create("trader." + varName.String)))
				{
					highlighObjectWithLabel(str_tradetent);
				}

				addSpecialHighlight(varName);
			}
		}

		/// <summary>
		/// Hook for subclasses to add extra highlights for a missing variable; the base version
		/// does nothing.
		/// </summary>
		protected virtual void addSpecialHighlight(Str varName)
		{
		}

		/// <summary>
		/// Adds a blue selector to entities with this label once; repeated calls while the label is
		/// in the shared list do nothing until removeSelectorsFromNotEnoughObjects clears it.
		/// </summary>
		private static void highlighObjectWithLabel(Str resName)
		{
			if (!_selectedObjectsLabesList.Contains(resName))
			{
				SetSelectorByObjName.addSelectorsToEntitiesWithLabel(resName, SetSelectorByObjName.str_BlueSelector);
				_selectedObjectsLabesList.Add(resName);
			}
		}

		/// <summary>
		/// Never returns null: null or empty input gives an empty list, and entries tagged as
		/// invisible level-logic resources are skipped. The returned list is new, while the entries
		/// are the same objects as in the input.
		/// </summary>
		protected static List<CalcVarBase> getFilteredCostList(List<CalcVarBase> resList)
		{
			List<CalcVarBase> filteredResList = new List<CalcVarBase>();
			if (resList != null && resList.Count > 0)
			{
				for (int i = 0; i < resList.Count; i++)
				{
					CalcVarBase resource = resList[i];

					if (!GameContext.logicManager.isVariableTagged(resource.getName(), SystemStrings.str_levelLogicResourceInvisible))
						filteredResList.Add(resource);
				}
			}

			return filteredResList;
		}

		/// <summary>
		/// Per role, missing = required minus available, where simulation mode counts total minus
		/// locked workers and otherwise asks for free workers. Example: need 3, total 5, locked 4
		/// gives 3 - 1 = 2 missing. Zero or negative results add nothing.
		/// </summary>
		private static void addMissingActorsInfoToLine(ActorWorkFeature actorWorkFeature, FormattedLine line)
		{
			List<Str> rolesList = actorWorkFeature.getActorRoles();
			for (int i = 0; i < rolesList.Count; i++)
			{
				Str roleName = actorWorkFeature.getActorRoles()[i];
				int requiredWorkersCount = actorWorkFeature.getWorkersAmount(roleName);
				int missingWorkerCount;
				if (GameContext.getSimulationMode())
				{
					missingWorkerCount = requiredWorkersCount - (UnitWorkQueue.getTotalWorkersCount(rolesList[i]) - UnitWorkQueue.getWorkersLockedCount(rolesList[i]));
				}
				else
				{
					missingWorkerCount = requiredWorkersCount - UnitWorkQueue.getFreeWorkersCount(roleName);
				}

				if (missingWorkerCount > 0)
				{
					line.addIcon(LogicHelper.getIconName(roleName));
					line.addText(missingWorkerCount.ToString(), str_Red);
				}
			}
		}

		/// <summary>
		/// The values here are already shortfalls from getNotEnoughResourcesList, cut to int for
		/// display.
		/// </summary>
		private static void addMissingCostInfoToLine(List<CalcVarBase> missingResourcesList, FormattedLine line)
		{
			List<CalcVarBase> filteredMissingResources = getFilteredCostList(missingResourcesList);
			for (int i=0; i < filteredMissingResources.Count; i++)
			{
				CalcVarBase resource = filteredMissingResources[i];
				line.addIcon(resource);
				line.addText(StringUtils.formatInt(TypeConvert.asInt(resource.getValue())), str_Red);
			}
		}

		/// <summary>
		/// Compares each cost with the live game variable of the same name. Example: cost 10,
		/// current 4 adds a new float variable with value 6; when current meets or exceeds cost the
		/// entry is skipped. Null input returns an empty list.
		/// </summary>
		protected List<CalcVarBase> getNotEnoughResourcesList(List<CalcVarBase> costList)
		{
			List<CalcVarBase> notEnoughResourcesList = new List<CalcVarBase>();
			if (costList != null)
			{
				for (int i = 0; i < costList.Count; i++)
				{
					CalcVarBase resource = costList[i];

					Str varName = resource.getName();
					float varValue = TypeConvert.asFloat(resource.getValue());
					float actualValue = TypeConvert.asFloat(GameContext.logicManager.getVariable(varName).getValue());

					if (actualValue < varValue)
					{
						notEnoughResourcesList.Add(new CalcVarFloat(varName, (varValue - actualValue), 0, ""));
					}
				}
			}

			return notEnoughResourcesList;
		}

		/// <summary>
		/// One icon-and-text pair of a row. Ordering uses positionInLine only; items never given a
		/// position keep int.MaxValue and sort after every item found in the resource order.
		/// </summary>
		public class LineItem : IComparable<LineItem>
		{
			public int positionInLine = int.MaxValue;

			private readonly Str icon;
			private readonly string value;
			private readonly Str fontColour;

			public LineItem(Str iconName, string value, Str fontColour)
			{
				this.icon = iconName;
				this.value = value;
				this.fontColour = fontColour;
			}

			public Str getIcon()
			{
				return icon;
			}

			public string getValue()
			{
				return value;
			}

			public Str getFontColor()
			{
				return fontColour;
			}

			public int CompareTo(LineItem other)
			{
				if (positionInLine > other.positionInLine)
				{
					return 1;
				}

				if (positionInLine < other.positionInLine)
				{
					return -1;
				}

				return 0;
			}
		}

		/// <summary>
		/// Sets each item's position to its icon name's index in the game data's resource order,
		/// then sorts. Items not in that order keep MaxValue; List.Sort is unstable, so their
		/// relative order is not guaranteed.
		/// </summary>
		private static void sortLineItem(List<LineItem> lineItemList)
		{
			Str[] resourcesOrderList = GameContext.getApp().getGameDataModel().getResourcesOrder();

			for (int i = 0; i < lineItemList.Count; i++)
			{
				Str resName = lineItemList[i].getIcon();
				int newPositionInLine = Array.IndexOf(resourcesOrderList, resName);
				if (newPositionInLine >= 0)
				{
					lineItemList[i].positionInLine = newPositionInLine;
				}
			}

			lineItemList.Sort();
		}

		/// <summary>
		/// Sorting happens here, so callers may add items in any order. The stored icon is a
		/// variable or role name, turned into an icon name only at this point.
		/// </summary>
		protected static void addToLine(FormattedLine line, List<LineItem> lineItemList)
		{
			sortLineItem(lineItemList);
			for (int i = 0; i < lineItemList.Count; i++)
			{
				LineItem lineItem = lineItemList[i];
				line.addIcon(LogicHelper.getIconName(lineItem.getIcon()));
				line.addText(lineItem.getValue(), lineItem.getFontColor());
			}
		}

		/// <summary>
		/// Availability here is always total minus locked workers, whatever the simulation mode. A
		/// short role is added in red and highlighted; a sufficient role is green and has the
		/// selectors for its label removed.
		/// </summary>
		protected static void addActorItems(ActorWorkFeature actorWorkFeature, List<LineItem> lineItemList)
		{
			List<Str> rolesList = actorWorkFeature.getActorRoles();
			for (int i = 0; i < rolesList.Count; i++)
			{
				Str roleName = actorWorkFeature.getActorRoles()[i];
				int requiredWorkersCount = actorWorkFeature.getWorkersAmount(roleName);
				if ((UnitWorkQueue.getTotalWorkersCount(rolesList[i]) - UnitWorkQueue.getWorkersLockedCount(rolesList[i])) < requiredWorkersCount)
				{
					lineItemList.Add(new LineItem(roleName, requiredWorkersCount.ToString(), str_Red));
					highlighObjectWithLabel(roleName);
				}
				else
				{
					if (_selectedObjectsLabesList.Contains(roleName))
					{
						SetSelectorByObjName.removeSelectorsFromEntitiesWithLabel(roleName);
					}
					lineItemList.Add(new LineItem(roleName, requiredWorkersCount.ToString(), str_Green));
				}
			}
		}

		/// <summary>
		/// Each cost item shows the required amount; red when the current value of the same-named
		/// variable is lower, which also triggers highlightMissingRes.
		/// </summary>
		protected void addCostItems(List<CalcVarBase> costList, List<LineItem> lineItemList)
		{
			for (int i = 0; i < costList.Count; i++)
			{
				CalcVarBase res = costList[i];
				float resValue = TypeConvert.asFloat(res.getValue());
				if (TypeConvert.asFloat(GameContext.logicManager.getVariable(res.getName()).getValue()) < resValue)
				{
					lineItemList.Add(new LineItem(res.getName(), resValue.ToString(), str_Red));
					highlightMissingRes(res);
				}
				else
				{
					lineItemList.Add(new LineItem(res.getName(), resValue.ToString(), str_Green));
				}
			}
		}

		/// <summary>
		/// Builds a "provides" row from a ProductionFeature using the entity's live timers. It
		/// returns false without touching any row when both timers are zero. Text looks like "5 (12
		/// &lt;seconds&gt;)", or "5 (12 &lt;seconds&gt;) + 1 (30 &lt;seconds&gt;)" when both run;
		/// seconds are cut to int, so 12.9 shows as 12.
		/// </summary>
		protected bool fillResourcesProvidesLine(int lineIndex, ProductionFeature productionFeature)
		{
			List<CalcVarBase> autoProductionVariables = productionFeature.myAutoProductionVariables;
			float autoProductionTime = productionFeature.getAutoTimerTweenTimeInSeconds(myLastEntity);
			List<CalcVarBase> itemProductionVariables = new List<CalcVarBase>();
			float itemProductionTime = productionFeature.getItemTimerTweenTimeInSeconds(myLastEntity);
			// Item production yields are the returnedToBase variables of the produced item's
			// descriptor, added to itemProductionVariables.
			getVariablesForProducedItem(GameContext.gameObjectDescriptorManager.getDescriptor(productionFeature.getItemProductionItemName()), itemProductionVariables);

			if (!NIMathUtils.notZero(itemProductionTime) && !NIMathUtils.notZero(autoProductionTime))
			{
				return false;
			}

			NITextContainer label = getLabel(lineIndex);
			label.Text.setText("%resources_provides%", "");
			label.applyAlignment();

			// The icon comes from the auto production yield when its timer is positive, else from
			// the produced item's yield.
			CalcVarBase firstVar = (autoProductionTime > 0) ? autoProductionVariables[0] : itemProductionVariables[0];
			FormattedLine line = getLine(lineIndex);
			line.addIcon(firstVar);

			string secondLocale = GameContext.locale.LocalizeKey(str_timeWordLocale);
			string text;
			if ((autoProductionTime > 0) && (itemProductionTime > 0))
			{
				text = autoProductionVariables[0].getValue() + " (" + ((int)autoProductionTime) + " " + 
					   secondLocale + ") + " + itemProductionVariables[0].getValue() + " (" +
					   ((int)itemProductionTime) + " " + secondLocale + ")";
			}
			else
			{
				if (autoProductionTime > 0)
				{
					text = autoProductionVariables[0].getValue() + " (" + ((int)autoProductionTime) + " " + secondLocale + ")";
				}
				else
				{
					text = itemProductionVariables[0].getValue() + " (" + ((int)itemProductionTime) + " " + secondLocale + ")";
				}
			}

			line.addText(text, str_DescriptionStyle);

			return true;
		}

		/// <summary>
		/// Same row format as fillResourcesProvidesLine, for the older
		/// autoproduction/itemProduction features. Each part is shown only when its timer is
		/// positive and its variable list non-empty; if neither qualifies the label and icon are
		/// still written but the text stays empty.
		/// </summary>
		protected bool fillResourcesProvidesLineOLD(int lineIndex, GameObjectDescriptor gameObjectDescriptor)
		{
			List<CalcVarBase> autoProductionVariables = new List<CalcVarBase>();
			float autoProductionTime = EntityUtils.getTimerTweenTimeInSeconds(myLastEntity, SystemStrings.str_autoproduction);
			tryAddAutoProductionValue(gameObjectDescriptor, autoProductionVariables);

			List<CalcVarBase> itemProductionVariables = new List<CalcVarBase>();
			float itemProductionTime = EntityUtils.getTimerTweenTimeInSeconds(myLastEntity, SystemStrings.str_itemProduction);
			tryAddItemProductionValue(gameObjectDescriptor, itemProductionVariables);

			if (!NIMathUtils.notZero(itemProductionTime) && !NIMathUtils.notZero(autoProductionTime))
			{
				return false;
			}

			NITextContainer label = getLabel(lineIndex);
			label.Text.setText("%resources_provides%", "");
			label.applyAlignment();

			CalcVarBase firstVar = (autoProductionTime > 0 && autoProductionVariables.Count > 0) ? autoProductionVariables[0] : itemProductionVariables[0];
			FormattedLine line = getLine(lineIndex);
			line.addIcon(firstVar);

			string secondLocale = GameContext.locale.LocalizeKey(str_timeWordLocale);

			string text = "";

			bool showAutoProduction = (autoProductionTime > 0) && (autoProductionVariables.Count > 0);
			bool showItemProduction = (itemProductionTime > 0) && (itemProductionVariables.Count > 0);
			if (showAutoProduction && (showItemProduction) )
			{
				text = autoProductionVariables[0].getValue() + " (" + ((int)autoProductionTime) + " " +
				       secondLocale + ") + " + itemProductionVariables[0].getValue() + " (" +
				       ((int)itemProductionTime) + " " + secondLocale + ")";
			}
			else
			{
				if (showAutoProduction)
				{
					text = autoProductionVariables[0].getValue() + " (" + ((int) autoProductionTime) + " " +
					       secondLocale + ")";
				}
				else if (showItemProduction)
				{
					text = itemProductionVariables[0].getValue() + " (" + ((int) itemProductionTime) + " " +
					       secondLocale + ")";
				}
			}

			line.addText(text, str_DescriptionStyle);

			return true;
		}

		/// <summary>
		/// Previews production of a target descriptor from its configured periods, not live timers.
		/// Periods are in milliseconds and scaled by the role's production time coefficient when
		/// positive. Example: 5000 ms with coefficient 1.5 gives 7.5 s, shown as 7.
		/// </summary>
		protected bool fillWillProvideLine(int lineIndex, GameObjectDescriptor gameObjectDescriptor)
		{
			ProductionFeature myProductionFeature = (ProductionFeature)gameObjectDescriptor.getFeature(SystemStrings.str_productionFeature);
			if (myProductionFeature == null)
			{
				return false;
			}

			List<CalcVarBase> autoProductionVariables;
			float autoProductionTime = 0;
			List<CalcVarBase> itemProductionVariables = new List<CalcVarBase>();
			float itemProductionTime = 0;
			autoProductionTime = myProductionFeature.autoProductionPeriod / 1000f;
			autoProductionVariables = myProductionFeature.myAutoProductionVariables;
			itemProductionTime = myProductionFeature.itemProductionPeriod / 1000f;
			float multiplier = GameplayCoefficientsManager.getProductionTimeCoefficient(gameObjectDescriptor.getRole());

			if (multiplier > 0)
			{
				autoProductionTime *= multiplier;
				itemProductionTime *= multiplier;
			}

			getVariablesForProducedItem(GameContext.gameObjectDescriptorManager.getDescriptor(myProductionFeature.getItemProductionItemName()), itemProductionVariables);

			if (!NIMathUtils.notZero(itemProductionTime) && !NIMathUtils.notZero(autoProductionTime))
			{
				return false;
			}

			NITextContainer label = getLabel(lineIndex);
			label.Text.setText("%will_provide%", "");
			label.applyAlignment();

			CalcVarBase firstVar = (autoProductionTime > 0) ? autoProductionVariables[0] : itemProductionVariables[0];
			FormattedLine line = getLine(lineIndex);
			line.addIcon(firstVar);

			string secondLocale = GameContext.locale.LocalizeKey(str_timeWordLocale);
			string text;
			if ((autoProductionTime > 0) && (itemProductionTime > 0))
			{
				text = autoProductionVariables[0].getValue() + " (" + ((int)autoProductionTime) + " " + 
					   secondLocale + ") + " + itemProductionVariables[0].getValue() + " (" +
					   ((int)itemProductionTime) + " " + secondLocale + ")";
			}
			else
			{
				if (autoProductionTime > 0)
				{
					text = autoProductionVariables[0].getValue() + " (" + ((int)autoProductionTime) + " " + secondLocale + ")";
				}
				else
				{
					text = itemProductionVariables[0].getValue() + " (" + ((int)itemProductionTime) + " " + secondLocale + ")";
				}
			}

			line.addText(text, str_DescriptionStyle);

			return true;
		}

		/// <summary>
		/// Lists the icons of the target's valid menu features as a "will provide" row, after
		/// dropping those whose presentation name contains "upgrade", "demolish", "send" or
		/// "questbuilding". The backward loop lets RemoveAt run without skipping entries. It
		/// returns false when none remain.
		/// </summary>
		protected bool fillWillProvideLineTrader(int lineIndex, GameObjectDescriptor gameObjectDescriptor)
		{
			FeaturesMenuFeature featuresMenuFeature = (FeaturesMenuFeature)gameObjectDescriptor.getFeature(SystemStrings.str_featuresMenu);
			if (featuresMenuFeature != null)
			{
				List<FeatureBase> validFeatures = featuresMenuFeature.getValidFeatures();
				for (int i = validFeatures.Count - 1; i >= 0; i--)
				{
					string featureName = validFeatures[i].getPresentationName();
					if (featureName.Contains("upgrade") || featureName.Contains("demolish") || featureName.Contains("send") || featureName.Contains("questbuilding"))
						validFeatures.RemoveAt(i);
				}

				if (validFeatures.Count > 0)
				{
					NITextContainer label = getLabel(lineIndex);
					label.Text.setText("%will_provide%", "");
					label.applyAlignment();
					FormattedLine line = getLine(lineIndex);
					for (int i = 0; i < validFeatures.Count; i++)
					{
						line.addIcon(UIUtils.getCustomSmallIconName(validFeatures[i].getIconName()));
					}

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Older-feature variant of fillWillProvideLine, with times taken from the features'
		/// getTime in milliseconds. The role coefficient is applied to both times only when an
		/// itemProduction feature exists, so auto-only descriptors are shown unscaled.
		/// </summary>
		protected bool fillWillProvideLineOLD(int lineIndex, GameObjectDescriptor gameObjectDescriptor)
		{
			List<CalcVarBase> autoProductionVariables = new List<CalcVarBase>();
			float autoProductionTime = 0;
			FeatureBase autoProductionFeature = gameObjectDescriptor.getFeature(SystemStrings.str_autoproduction);
			if (autoProductionFeature != null)
			{
				autoProductionTime = autoProductionFeature.getTime() / 1000f;
			}

			tryAddAutoProductionValue(gameObjectDescriptor, autoProductionVariables);


			List<CalcVarBase> itemProductionVariables = new List<CalcVarBase>();
			float itemProductionTime = 0;
			FeatureBase itemProductionFeature = gameObjectDescriptor.getFeature(SystemStrings.str_itemProduction);
			if (itemProductionFeature != null)
			{
				itemProductionTime = itemProductionFeature.getTime() / 1000f;
				float multiplier = GameplayCoefficientsManager.getProductionTimeCoefficient(gameObjectDescriptor.getRole());
				if (multiplier > 0)
				{
					autoProductionTime *= multiplier;
					itemProductionTime *= multiplier;
				}
			}

			tryAddItemProductionValue(gameObjectDescriptor, itemProductionVariables);

			if (!NIMathUtils.notZero(itemProductionTime) && !NIMathUtils.notZero(autoProductionTime))
			{
				return false;
			}

			NITextContainer label = getLabel(lineIndex);
			label.Text.setText("%will_provide%", "");
			label.applyAlignment();

			CalcVarBase firstVar = (autoProductionTime > 0) ? autoProductionVariables[0] : itemProductionVariables[0];
			FormattedLine line = getLine(lineIndex);
			line.addIcon(firstVar);

			string secondLocale = GameContext.locale.LocalizeKey(str_timeWordLocale);
			string text;
			if ((autoProductionTime > 0) && (itemProductionTime > 0))
			{
				text = autoProductionVariables[0].getValue() + " (" + ((int)autoProductionTime) + " " + 
					   secondLocale + ") + " + itemProductionVariables[0].getValue() + " (" +
					   ((int)itemProductionTime) + " " + secondLocale + ")";
			}
			else
			{
				if (autoProductionTime > 0)
				{
					text = autoProductionVariables[0].getValue() + " (" + ((int)autoProductionTime) + " " + secondLocale + ")";
				}
				else
				{
					text = itemProductionVariables[0].getValue() + " (" + ((int)itemProductionTime) + " " + secondLocale + ")";
				}
			}

			line.addText(text, str_DescriptionStyle);

			return true;
		}

		/// <summary>
		/// Builds the child hierarchy once from onCreated. Under this popup come the background,
		/// the topLeft and rightBottom spacers and the content holder. The holder contains the
		/// contentMinSize spacer and myContent (title, lines container, description). The lines
		/// container holds the labels column. Layout rules are registered here and applied by later
		/// layout() calls.
		/// </summary>
		private void createControls()
		{
			drawGizmos(Color.magenta);
			myMultilineBack = BaseObject.createObject<Multiline>();
			myMultilineBack.name = "myMultilineBack";
			myMultilineBack.setTexture(Str.create("Textures/ui/level/messagebarbg2"));
			myMultilineBack.size_x = 3;
			myMultilineBack.size_y = 3;
			// Each axis gets four entries, one more than size_x/size_y.
			myMultilineBack.myWidths = new float[]
			{
				0, 0.69f, 0, 0.69f
			};
			myMultilineBack.myHeights = new float[]
			{
				0, 0.6f, 0, 0.6f
			};
			myMultilineBack.myUVX = new float[]
			{
				0f, 0.5f, 0.5f, 1f
			};
			myMultilineBack.myUVY = new float[]
			{
				0f, 3f / 7f, 4f / 7f, 1f
			};
			myMultilineBack.buildMesh();
			myMultilineBack.applyModifications();
			addChild(myMultilineBack, Vector3.zero);

			topLeft = BaseObject.createObject<NIContainer>();
			topLeft.name = "topLeft";
			topLeft.setWindowWidth(0.32f);
			topLeft.setWindowHeight(0.28f);
			topLeft.drawGizmos(Color.black);
			addChild(topLeft, default, false);

			myContentHolder = BaseObject.createObject<NIContainer>();
			myContentHolder.name = "myContentHolder";
			myContentHolder.drawGizmos(Color.black);
			addChild(myContentHolder, default, false);

			rightBottom = BaseObject.createObject<NIContainer>();
			rightBottom.name = "rightBottom";
			rightBottom.setWindowWidth(0.32f);
			rightBottom.setWindowHeight(0.28f);
			rightBottom.drawGizmos(Color.black);
			addChild(rightBottom, default, false);

			contentMinSize = BaseObject.createObject<NIContainer>();
			contentMinSize.name = "contentMinSize";
			contentMinSize.setWindowWidth(1.44f);
			contentMinSize.setWindowHeight(0.72f);
			contentMinSize.drawGizmos(Color.cyan);
			myContentHolder.addChild(contentMinSize, default, false);

			myContent = BaseObject.createObject<NIContainer>();
			myContent.name = "myContent";
			myContent.drawGizmos(Color.yellow);
			myContentHolder.addChild(myContent, default, false);

			myTitleHolder = BaseObject.createObject<NITextContainer>();
			myTitleHolder.name = "myTitleHolder";
			myTitleHolder.HeightStep = 0.36f;
			myTitleHolder.drawGizmos(Color.magenta);
			TextObjectTMP header = myTitleHolder.Text;
			header.setFontStyle(str_TitleTextStyle);
			header.setTextAsIs(string.Empty);
			header.drawGizmos(Color.red);
			myTitleHolder.initSize();

			myDescriptorHolder = BaseObject.createObject<NITextContainer>();
			myDescriptorHolder.name = "myDescriptorHolder";
			myDescriptorHolder.HeightStep = 0.36f;
			TextObjectTMP description = myDescriptorHolder.Text;
			description.setAlignment(descriptionTextAlignment);
			description.setFontStyle(str_DescriptionStyle);
			description.setTextAsIs(string.Empty);
			description.drawGizmos(Color.green);
			myDescriptorHolder.initSize();

			myContent.addChild(myTitleHolder, default, false);
			myContent.addChild(myDescriptorHolder, default, false);

			myLinesContainer = BaseObject.createObject<NIContainer>();
			myLinesContainer.name = "myLinesContainer";
			myLinesContainer.drawGizmos(Color.blue);
			myLabelsContainer = BaseObject.createObject<NIContainer>();
			myLabelsContainer.name = "myLabelsContainer";
			myLabelsContainer.drawGizmos(Color.black);

			// Layout
			myContentHolder.addLayout(new CC(myContent, myContentHolder, Anchor.CENTER));
			myContent.addLayout(new CT(myTitleHolder, myContent, Anchor.TOP));
			myContent.addLayout(new CB(myLinesContainer, myTitleHolder, Anchor.TOP));
			myContent.addLayout(new CB(myDescriptorHolder, myLinesContainer, Anchor.TOP));
			// Stacks labels so each follows the previous one, with the first placed against the
			// labels container.
			myLabelsContainer.addLayout(new LayoutDelegate(
				delegate()
				{
					for (int i = 0; i < myLabels.Count; i++)
					{
						if (i > 0)
							Anchor.rb(myLabels[i].getAlignmentHolder(), myLabels[i - 1].getAlignmentHolder(), 0, 0,
								Anchor.TOP_RIGHT);
						else
							Anchor.lt(myLabels[i].getAlignmentHolder(), myLabelsContainer.getAlignmentHolder());
					}
				}));
			// Stacks lines the same way; the first line is placed relative to the labels
			// container, so line i sits beside label i when both have equal height.
			myLinesContainer.addLayout(new LayoutDelegate(
				delegate()
				{
					for (int i = 0; i < myLines.Count; i++)
					{
						if (i > 0)
							Anchor.lb(myLines[i].getAlignmentHolder(), myLines[i - 1].getAlignmentHolder(), 0, 0,
								Anchor.TOP_LEFT);
						else
							Anchor.rt(myLines[i].getAlignmentHolder(), myLabelsContainer.getAlignmentHolder(), 0, 0,
								Anchor.TOP_LEFT);
					}
				}));
			myLinesContainer.addChild(myLabelsContainer, default, false);
			myContent.addChild(myLinesContainer, default, false);
			addLayout(new LT(topLeft, this));
			addLayout(new RB(myContentHolder, topLeft));
			addLayout(new RB(rightBottom, myContentHolder));
			// Registered as a tail layout so the background is sized to this popup after the other
			// layouts have run.
			addTailLayout(new SameSizeAs(myMultilineBack, this));
		}

		/// <summary>
		/// Returns the pooled line at index or creates and registers a new one; callers pass row
		/// indices counting up from 0 so the new line lands at that index.
		/// </summary>
		protected FormattedLine getLine(int index)
		{
			if (index < myLines.Count)
				return myLines[index];

			FormattedLine line = BaseObject.createObject<FormattedLine>();
			line.name = "line" + myLines.Count;
			line.drawGizmos(Color.green);
			line.setCalcVars(myLinesContainer);
			myLinesContainer.addChild(line, default, false);
			myLines.Add(line);
			return line;
		}

		/// <summary>
		/// Same pooling as getLine for labels: new labels get the label font style, empty text and
		/// the labels container as their size reference.
		/// </summary>
		protected NITextContainer getLabel(int index)
		{
			if (index < myLabels.Count)
				return myLabels[index];
			NITextContainer label = BaseObject.createObject<NITextContainer>();
			label.name = "label" + myLabels.Count;
			label.drawGizmos(Color.green);
			label.HeightStep = 0.36f;
			label.setCalcVars(myLabelsContainer);
			TextObjectTMP text = label.Text;
			text.setFontStyle(str_LabelStyle);
			text.setTextAsIs(string.Empty);
			label.initSize();
			label.applyAlignment();
			myLabelsContainer.addChild(label, default, false);
			myLabels.Add(label);
			return label;
		}

		/// <summary>
		/// Registers event handlers, a tutorial listener and the timing helper, then runs the base
		/// setup and builds the controls. myPopupTiming is created before createControls and before
		/// any level event can call cleanUp, which uses it.
		/// </summary>
		protected override void onCreated()
		{
			// On level load the popup resets; showing and event handling are both turned on only
			// outside editor mode.
			listenEvents<LevelLoadedEvent>(evt =>
			{
				enablePopup(!GameContext.isEditorMode()); // enable only if we are on play mode level
				cleanUp();
				myListenEvents = !GameContext.isEditorMode(); // listen events only if we are on play mode level
			});
			listenEvents<LevelUnLoadedEvent>(evt =>
			{
				cleanUp();
				myListenEvents = false;
			});
			// Hover shows the popup only for named entities that are not spots, not decor, not
			// marked in the work queue and not under construction; the type is reset so a hover
			// always starts in the "required" state.
			listenEvents<EntityHoverEnterEvent>(delegate(EntityHoverEnterEvent evt)
			{
				if (myListenEvents && null != evt.entity)
				{
					NameComponent sp = evt.entity.GetComponent<NameComponent>(NameComponent.index);
					ObjectTransform v = evt.entity.GetComponent<ObjectTransform>(ObjectTransform.index);
					if (sp != null && sp.GameObjectType() != strSpot && !v.IsDecor() && !UnitWorkQueue.isEntityMarked(evt.entity) && !EntityUtils.isUnderConstruction(evt.entity))
					{
						myType = LevelInfoPopupType.RequiredResourcesAndWorkers; // temporal, better to add a property to skip building
						showPopup(evt.entity);
					}
				}
			});
			// Check-mark, window, unbind, entity, show/hide and pause events all hide immediately
			// (forced) when they concern the shown entity or the whole screen; hover leave below
			// hides through the normal timeout.
			listenEvents<CheckMarkEvent>(delegate(CheckMarkEvent evt)
			{
				if (myListenEvents && myLastEntity == evt.targetEntity.Unwrap())
				{
					hidePopup(true);
				}
			});
			listenEvents<WindowAddedEvent>(delegate(WindowAddedEvent evt)
			{
				if (myListenEvents)
				{
					hidePopup(true);
				}
			});
			listenEvents<EntityHoverLeaveEvent>(delegate(EntityHoverLeaveEvent evt)
			{
				if (myListenEvents && null != evt.entity && myLastEntity == evt.entity.Unwrap())
				{
					hidePopup(false);
				}
			});
			listenEvents<EntityBindActionEvent>(delegate(EntityBindActionEvent evt)
			{
				if (myListenEvents && !evt.myIsBind && myLastEntity == evt.myEntity.Unwrap())
				{
					hidePopup(true);
				}
			});
			listenEvents<EntityEvent>(delegate(EntityEvent evt)
			{
				if (myListenEvents && myLastEntity == evt.myEntity)
				{
					hidePopup(true);
				}
			});
			listenEvents<EntityShowHideEvent>(delegate(EntityShowHideEvent evt)
			{
				if (myListenEvents && myLastEntity == evt.myEntity.Unwrap())
				{
					hidePopup(true);
				}
			});
			// Pause handling ignores myListenEvents: pausing disables showing, unpausing
			// re-enables it, and the popup is hidden either way.
			listenEvents<GameplayPauseEvent>(delegate(GameplayPauseEvent evt)
			{
				enablePopup(!GameTime.IsGameplayPaused());
				hidePopup(true);
			});
			// A click on an unmarked entity recomputes the type when it is the shown entity and
			// then schedules a debounced refresh; a click on a marked entity starts a non-forced
			// hide.
			listenEvents<EntityClickEvent>(delegate(EntityClickEvent evt)
			{
				if (!UnitWorkQueue.isEntityMarked(evt.myEntity))
				{
					if (myListenEvents && myLastEntity == evt.myEntity.Unwrap())
					{
						setPopupType();
					}

					requeueUpdate();
				}
				else
				{
					hidePopup(false);
				}
			});

			// Process tutorial
			CalcVarBase tutorialVar = GameContext.logicManager.getVariable(SystemStrings.str_IsTutorialActive);
			// While the tutorial variable is positive, showing is disabled; a value of 0 or less
			// enables it. This overrides whatever enablePopup last set.
			ulong tutorialVarListenerId = tutorialVar.addValueListener((calcVar, oldValue, newValue) =>
			{
				myIsShowEnabled = TypeConvert.asFloat(newValue) <= 0f;
			});

			// The listener id is kept so the value listener can be removed when the popup is
			// destroyed.
			addDestroyHandler(() =>
			{
				tutorialVar.removeValueListener(tutorialVarListenerId);
				cleanUp();
			}, null);

			myPopupTiming = new PopupTiming(this, GameSettings.LevelInfoPopupShowTimeout, GameSettings.LevelInfoPopupHideTimeout, 0.1f);

			base.onCreated();
			setCalcVars(null);
			createControls();
		}

		/// <summary>
		/// Debounce: any pending try-update job is cancelled before a new one is scheduled with 100
		/// as its first argument, so rapid clicks lead to one refresh.
		/// </summary>
		public void requeueUpdate()
		{
			if (myFunctionJobTryUpdate != null)
			{
				GameContext.jobProcessor.Cancel(myFunctionJobTryUpdate);
				myFunctionJobTryUpdate = null;
			}

			myFunctionJobTryUpdate = GameContext.jobProcessor.Schedule(100, jobTryUpdatePopupInfo, "123", true, 0);
		}

		/// <summary>
		/// Refreshes only while the popup is active. When PopupTiming locks updates it returns
		/// before the cancel below, leaving myFunctionJobTryUpdate as is.
		/// </summary>
		private void jobTryUpdatePopupInfo()
		{
			if (isActive())
			{
				if (myPopupTiming.LockUpdates)
				{
					return;
				}

				updatePopupInfo();
			}

			GameContext.jobProcessor.Cancel(myFunctionJobTryUpdate);
			myFunctionJobTryUpdate = null;
		}

		/// <summary>
		/// Appends the changed variables of the autoproduction feature's change-variables action;
		/// returns false when either the feature or the action is absent.
		/// </summary>
		private static bool tryAddAutoProductionValue(GameObjectDescriptor gameObjectDescriptor, List<CalcVarBase> resourcesList)
		{
			FeatureBase autoproduction = gameObjectDescriptor.getFeature(SystemStrings.str_autoproduction);
			if (autoproduction != null)
			{
				ChangeVariablesAction changeVariableAction = autoproduction.getActionByType(SystemStrings.str_changeVariables) as ChangeVariablesAction;
				if (changeVariableAction != null)
				{
					resourcesList.AddRange(changeVariableAction.myVariables);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Scans create-object actions of item production and uses the first one spawning an item
		/// or food. It resolves the produced object's descriptor with that action's sequence (work0
		/// when empty) and appends its returnedToBase yields. If that first match yields nothing,
		/// the scan stops and false is returned.
		/// </summary>
		private static bool tryAddItemProductionValue(GameObjectDescriptor gameObjectDescriptor, List<CalcVarBase> resourcesList)
		{
			FeatureBase itemProductionFeature = gameObjectDescriptor.getFeature(SystemStrings.str_itemProduction);
			if (itemProductionFeature != null)
			{
				List<ActionBase> createObjectActions = itemProductionFeature.getActionsByType(SystemStrings.str_createObject);
				for (int i = 0; i < createObjectActions.Count; i++)
				{
					CreateObjectAction createObjectAction = createObjectActions[i] as CreateObjectAction;
					if ((createObjectAction.getDot() == SystemStrings.str_spawn_item) || 
					    (createObjectAction.getDot() == SystemStrings.str_spawn_food))
					{
						Str dn = GameContext.gameObjectDescriptorManager.getDescriptor(createObjectAction.getRole()).getName();
						Str seq = createObjectAction.getSequence();
						if (Str.isNullOrEmpty(seq)) seq = SystemStrings.str_work0;

						if (!getVariablesForProducedItem(GameContext.gameObjectDescriptorManager.getGameObjectDescriptor(dn, seq, createObjectAction.getObjName()), resourcesList))
						{
							break;
						}

						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Appends the variables changed when the given object returns to base; true only when at
		/// least one was added. A null descriptor returns false.
		/// </summary>
		private static bool getVariablesForProducedItem(GameObjectDescriptor god, List<CalcVarBase> resourcesList)
		{
			if (god != null)
			{
				FeatureBase wf = god.getFeature(SystemStrings.str_returnedToBase);
				if (wf != null)
				{
					ActionBase changeVariablesAction = wf.getActionByType(SystemStrings.str_changeVariables);
					if (changeVariablesAction != null)
					{
						List<CalcVarBase> vars = ((ChangeVariablesAction)changeVariablesAction).myVariables;
						if (vars.Count > 0)
						{
							resourcesList.AddRange(vars);
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks only actor work: cost is filtered for invisible resources and compared against
		/// live variables, and worker roles with an empty name are skipped. Entities without
		/// bindings or actor work count as having enough. Each loop stops at the first shortfall.
		/// </summary>
		protected bool isEnoughResourcesAndWorkersToWorkWithMyLastEntity()
		{
			bool notEnoughResources = false;
			bool notEnoughWorkers = false;

			EntityBindings n = myLastEntity.GetComponent<EntityBindings>(EntityBindings.index);
			if (n != null)
			{
				ActorWorkFeature awf = (ActorWorkFeature)n.myGameObjectDescriptor.getFeature(SystemStrings.str_actorWork);
				if (awf != null)
				{
					List<CalcVarBase> filteredCostList = getFilteredCostList(awf.getCost());
					for (int i = 0; i < filteredCostList.Count; i++)
					{
						if (TypeConvert.asFloat(GameContext.logicManager.getVariable(filteredCostList[i].getName()).getValue()) < TypeConvert.asFloat(filteredCostList[i].getValue()))
						{
							notEnoughResources = true;
							break;
						}
					}

					List<Str> rolesList = awf.getActorRoles();
					for (int i = 0; i < rolesList.Count; i++)
					{
						if (!Str.isNullOrEmpty(rolesList[i]))
						{
							if (GameContext.getSimulationMode())
							{
								// Same availability rule as addMissingActorsInfoToLine: simulation
								// mode uses total minus locked, otherwise free workers.
								if ((UnitWorkQueue.getTotalWorkersCount(rolesList[i]) - UnitWorkQueue.getWorkersLockedCount(rolesList[i])) < awf.getWorkersAmount(rolesList[i]))
								{
									notEnoughWorkers = true;
									break;
								}
							}
							else
							{
								if (UnitWorkQueue.getFreeWorkersCount(rolesList[i]) < awf.getWorkersAmount(rolesList[i]))
								{
									notEnoughWorkers = true;
									break;
								}
							}
						}
					}
				}
			}


			return !notEnoughResources && !notEnoughWorkers;
		}

		/// <summary>
		/// No bindings gives false; bindings without actor work give true; otherwise the feature's
		/// own special-values check decides.
		/// </summary>
		private bool isEnoughSpecialVariables()
		{
			EntityBindings n = myLastEntity.GetComponent<EntityBindings>(EntityBindings.index);
			if (n != null)
			{
				ActorWorkFeature awf = (ActorWorkFeature) n.myGameObjectDescriptor.getFeature(SystemStrings.str_actorWork);
				if (awf != null)
				{
					if (awf.isEnoughSpecialValues())
						return true;
				}
				else
					return true;
			}

			return false;
		}

		/// <summary>
		/// Special values take priority: if they are lacking, the resource and worker check is not
		/// run at all.
		/// </summary>
		public void setPopupType()
		{
			if (!isEnoughSpecialVariables())
			{
				myType = LevelInfoPopupType.NotEnoughSpecialValues;
				return;
			}

			if (isEnoughResourcesAndWorkersToWorkWithMyLastEntity())
			{
				myType = LevelInfoPopupType.RequiredResourcesAndWorkers;
			}
			else
			{
				myType = LevelInfoPopupType.NotEnoughResourcesAndWorkers;
			}
		}

		/// <summary>
		/// True when actor work disables the popup for this entity or when its blackboard holds the
		/// hide-popup key; showPopup then does nothing.
		/// </summary>
		public bool popupMustBeHidden(ForwardingEntity entity)
		{
			{
				EntityBindings n = entity.GetComponent<EntityBindings>(EntityBindings.index);
				if (n != null)
				{
					ActorWorkFeature actorWorkFeature = n.myGameObjectDescriptor.getFeature(SystemStrings.str_actorWork) as ActorWorkFeature;
					if (actorWorkFeature != null)
					{
						if (!actorWorkFeature.isPopupVisible())
						{
							return true;
						}
					}
				}
			}

			{
				BlackboardComponent l = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
				if ((l != null) && (l.myBlackboard.containsKey(SystemStrings.str_hidePopup)))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Used on level load, unload and destroy: the timing helper is destroyed first, then a
		/// forced hide is queued on it.
		/// </summary>
		private void cleanUp()
		{
			myPopupTiming.destroy();
			hidePopup(true);
		}

		/// <summary>
		/// Activation is skipped while showing is disabled, even when the show callback has already
		/// run.
		/// </summary>
		public virtual void showNow()
		{
			if (myIsShowEnabled)
			{
				setActive(true);
			}
		}

		public virtual void hideNow()
		{
			setActive(false);
		}

		public void enablePopup(bool isEnabled)
		{
			myIsShowEnabled = isEnabled;
		}

		private void _hidePopup()
		{
			hideNow();
		}


		/// <summary>
		/// The periodic data job is cancelled and selectors are removed at once, while the actual
		/// deactivation goes through PopupTiming and may be delayed unless forced.
		/// </summary>
		public void hidePopup(bool forcedHide = false, int hideTimeOut = -1)
		{
			cancelUpdateDataJobs();
			myPopupTiming.queueHidePopup(forcedHide, _hidePopup, hideTimeOut);

			removeSelectorsFromNotEnoughObjects();
		}

		/// <summary>
		/// Rejects the request when showing is disabled or the entity asks to hide it. Otherwise it
		/// records the entity and anchor, blocks repositioning and queues the show. When the timing
		/// fires, the periodic updater is scheduled, content is built and repositioned, and only
		/// then is the popup activated.
		/// </summary>
		public void showPopup(ForwardingEntity entity, Vector3 position = default, int showTimeOut = -1)
		{
			if (!myIsShowEnabled)
			{
				return;
			}

			if (popupMustBeHidden(entity))
			{
				return;
			}

			cancelUpdateDataJobs();
			myLastEntityPosition = position;
			myLastEntity = entity;
			myRepositionLock = true;
			myPopupTiming.queueShowPopup(
				delegate()
				{
					myUpdateInfoPopupJob = GameContext.gameplayProcessor.Schedule(GameSettings.LevelInfoPopupUpdateTime, infoPopupUpdater, "UpdateInfoPopupJob", true, 0);
					updatePopupInfo();
					myRepositionLock = false;
					showNow();
				},
				_hidePopup, showTimeOut, false);
		}

		private void infoPopupUpdater()
		{
			updatePopupInfo();
		}

		/// <summary>
		/// Only the periodic gameplay job is cancelled here; a pending debounced try-update job is
		/// left alone.
		/// </summary>
		private void cancelUpdateDataJobs()
		{
			if (myUpdateInfoPopupJob != null)
			{
				GameContext.gameplayProcessor.Cancel(myUpdateInfoPopupJob);
				myUpdateInfoPopupJob = null;
			}
		}

		/// <summary>
		/// Returns true only when there is no entity. Otherwise the type is promoted back to
		/// RequiredResourcesAndWorkers when everything is sufficient (never demoted here) and the
		/// description is emptied before the rebuild.
		/// </summary>
		private bool clearPopup()
		{
			if (null == myLastEntity)
			{
				return true;
			}

			if (isEnoughResourcesAndWorkersToWorkWithMyLastEntity() && isEnoughSpecialVariables()) // Sometimes we have enough resources and workers , but when we will start the action our resources and workers can be changed
			{
				myType = LevelInfoPopupType.RequiredResourcesAndWorkers;
			}

			myDescription = Str.Empty;
			return false;
		}

		/// <summary>
		/// A non-default anchor from showPopup wins; otherwise the entity transform's position is
		/// used, falling back to zero.
		/// </summary>
		private Vector3 getLastEntityPosition()
		{
			if (myLastEntityPosition != default)
			{
				return myLastEntityPosition;
			}

			ObjectTransform v = myLastEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
			if (v != null)
			{
				return v.GetBaseObject().transform.position;
			}

			return Vector3.zero;
		}

		/// <summary>
		/// Clamps the left edge so the window fits between the camera's left and right edges. Max
		/// is applied last, so when the window is wider than the view the left edge wins. Example:
		/// left -10, right 10, width 4 keeps x within [-10, 6].
		/// </summary>
		private float clampX(float x)
		{
			return Mathf.Max(Mathf.Min(x, CameraUtils.getRightTopPoint().x - getWindowWidth()), CameraUtils.getLeftTopPoint().x);
		}

		/// <summary>
		/// Only the top is bounded; nothing stops the popup going below the bottom of the view.
		/// </summary>
		private float clampY(float y)
		{
			return Mathf.Min(y, CameraUtils.getRightTopPoint().y);
		}

		/// <summary>
		/// Hover events on entities of this game object type are ignored.
		/// </summary>
		private static Str strSpot = Str.create("spot");

		public enum LevelInfoPopupType
		{
			NotEnoughSpecialValues,
			RequiredResourcesAndWorkers,
			NotEnoughResourcesAndWorkers
		}
	}
}
// @endcond
