/*
 * Shows the dots of the selected entity in a dropdown and keeps that dropdown in step with dot
 * selection in the level editor. Item 0 is always the "<< Select dot >>" placeholder, and item i+1
 * stands for myDots[i]. Picking a dot forwards it to the level editor. Picking the placeholder
 * rebuilds the entity's dot spots. A DotSelectedEvent from elsewhere moves the dropdown to the
 * matching item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.ui;
using ni.ui.controls;
using ni.events;
using ni.game.spots;
using App;
using EditorWindows;
using Editor;
using EditorPanels;
using ni.game.based;
using ni.utils;
using ni.animation;
using EditorEvents;
using ni.utils.str;
using ni.utils.color;
using Audio;
using ni.utils.json;
using ni.game.logic;
using Collections;
using ni.game.based.ui;
using ni.ui.dragdrop;
using ni.animation.mesh;
using Tweening;

namespace CameraEffects
{
  public class DotsListComponent : FoldableComponent
  {
    private readonly static Str strEditorDotsListPanel = Str.create("Data/windows/EditorDotsListPanel");
    private readonly static Str str_SelectDot = Str.create("<< Select dot >>");
    private ResourceIconDropDown myDropdownList;
    /// <summary>
    /// The list last passed to RefreshDots, stored by reference. It stays null until the first
    /// refresh gets past the fold check.
    /// </summary>
    private List<Dot> myDots;

    protected override void onCreated()
    {
      this.myComponentPanelName = "DotsComponent";
      this.myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>("DotsListPanel");
      this.myPanel.loadFromFile(DotsListComponent.strEditorDotsListPanel);
      this.addChild(this.myPanel, new Vector3(), false);
      base.onCreated();
      this.myDropdownList = this.getChildByName<ResourceIconDropDown>("DotsList");
      this.myDropdownList.setOnSelectItemDelegate(new NIDropDownList.OnSelectItemDelegate(this.OnDotListSelect));
      this.listenEvents<DotSelectedEvent>(new EventCallback<DotSelectedEvent>(this.OnDotSelected));
    }

    /// <summary>
    /// When ApplyFoldState returns true, nothing is rebuilt and myDots keeps its previous list. If
    /// the level editor's selected dot is not in the new list, the dropdown selection is not
    /// changed here.
    /// </summary>
    public void RefreshDots(List<Dot> dots)
    {
      if (this.ApplyFoldState())
      {
        return;
      }
      this.myDots = dots;
      List<Str> strs = new List<Str>();
      strs.Add(DotsListComponent.str_SelectDot);
      for (int i = 0; i < dots.Count; i++)
      {
        // The label is the dot's data, then " (hidden)" for dots hidden in the editor, then " id#"
        // and its id.
        strs.Add(Str.create(string.Concat(dots[i].myData, (dots[i].myIsVisibleInEditor ? string.Empty : " (hidden)"), " id#", dots[i].myId)));
      }
      this.myDropdownList.initialize(strs);
      Dot mySelectedDot = DebugTools.GetLevelEditor().mySelectedDot;
      if (mySelectedDot != null)
      {
        int num = this.myDots.IndexOf(mySelectedDot);
        if (num != -1)
        {
          this.myDropdownList.setSelectedItemIndex(num + 1);
          return;
        }
      }
      else
      {
        this.myDropdownList.setSelectedItemIndex(0);
      }
    }

    private void OnDotListSelect()
    {
      ForwardingEntity entity = SelectionManager.GetSingleSelected();
      if (entity != null)
      {
        int selectedItemIndex = this.myDropdownList.getSelectedItemIndex();
        // Covers both the placeholder at 0 and any negative "nothing selected" index. The level
        // editor serves as the spot manager for the rebuild.
        if (selectedItemIndex <= 0)
        {
          SpotEditorUtils.RebuildSpotsFromDots(entity, DebugTools.GetLevelEditor());
          return;
        }
        Dot item = this.myDots[selectedItemIndex - 1];
        DebugTools.GetLevelEditor().SelectDot(item);
      }
    }

    private void OnDotSelected(DotSelectedEvent dotSelectedEvent)
    {
      // Events are ignored before the first refresh and for dots not in the current list. The +1
      // skips the placeholder.
      if (this.myDots != null)
      {
        int num = this.myDots.IndexOf(dotSelectedEvent.dot);
        if (num != -1)
        {
          this.myDropdownList.setSelectedItemIndex(num + 1);
        }
      }
    }
  }
}
