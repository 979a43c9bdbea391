/*
 * Static helpers for level-editor entities that are either a spot (they have a SpotComponent) or a
 * plain object reached through ObjectTransform.GetBaseObject(). The spot path is always tried
 * first, and the object path runs only when no SpotComponent exists. The dot helpers work on the
 * entity's DotComponent together with an ISpotManager. The manager owns the list of spots shown
 * for dots, and these helpers tear that list down or refill it one spot per dot.
 * SetSelectorVisible ties both together: it adds or removes a "selector" child on a spot and then
 * shows or hides the dot spots.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.ui;
using ni.ui.controls;
using ni.events;
using ni.game.spots;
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

namespace App
{
  public static class SpotEditorUtils
  {
    /// <summary>
    /// Toggles an existing hover collider in place. When none exists, it adds one only if enabling
    /// is requested. Disabling with no collider does nothing. An entity with neither a
    /// SpotComponent nor an ObjectTransform is left unchanged.
    /// </summary>
    public static void SetHoverEnabled(Entity entity, bool enabled)
    {
      SpotComponent spotComponent = entity.GetComponent<SpotComponent>(SpotComponent.index);
      if (spotComponent != null)
      {
        Collider hoverCollider = spotComponent.mySpot.getHoverCollider();
        if (hoverCollider != null)
        {
          hoverCollider.enabled = enabled;
          return;
        }
        // Reached only when the spot has no hover collider, so this creates one instead of
        // toggling.
        if (enabled)
        {
          spotComponent.mySpot.addCollider();
          return;
        }
      }
      else
      {
        ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
        if (objectTransform != null)
        {
          BaseObject baseObject = objectTransform.GetBaseObject();
          Collider baseHoverCollider = baseObject.getHoverCollider();
          if (baseHoverCollider != null)
          {
            baseHoverCollider.enabled = enabled;
            return;
          }
          if (enabled)
          {
            baseObject.addCollider(null);
          }
        }
      }
    }

    /// <summary>
    /// Parents the given spot under the entity's spot or base object at a zero local offset. The
    /// spot path wins when both components exist.
    /// </summary>
    public static void AddSpotChild(Entity entity, Spot spot)
    {
      SpotComponent spotComponent = entity.GetComponent<SpotComponent>(SpotComponent.index);
      if (spotComponent != null)
      {
        spotComponent.mySpot.addChild(spot, new Vector3(), false);
        return;
      }
      ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
      if (objectTransform != null)
      {
        objectTransform.GetBaseObject().addChild(spot, new Vector3(), false);
      }
    }

    /// <summary>
    /// Installs all six callbacks on whichever target the entity has and turns drag-and-drop on.
    /// For a spot the click handler is set as a field, so it replaces any earlier one. For a base
    /// object it goes through setLBClickListener.
    /// </summary>
    public static void SetupSpotInteraction(Entity entity, ActionCallback onClick, ActionCallback onDragBegin, ni.ui.dragdrop.DragDropHelper.DragDelegate onDrag, ActionCallback onDragEnd, ActionCallback onHoverEnter, ActionCallback onHoverLeave)
    {
      SpotComponent spotComponent = entity.GetComponent<SpotComponent>(SpotComponent.index);
      if (spotComponent != null)
      {
        spotComponent.mySpot.myClickDelegate = onClick;
        spotComponent.mySpot.setDDListeners(onDragBegin, onDrag, onDragEnd);
        spotComponent.mySpot.addOnHoverEnterDelegate(onHoverEnter);
        spotComponent.mySpot.addOnHoverLeaveDelegate(onHoverLeave);
        spotComponent.mySpot.enableDD(true);
        return;
      }
      ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
      if (objectTransform != null)
      {
        BaseObject baseObject = objectTransform.GetBaseObject();
        baseObject.setLBClickListener(onClick);
        baseObject.setDDListeners(onDragBegin, onDrag, onDragEnd);
        baseObject.enableDD(true);
        baseObject.addOnHoverEnterDelegate(onHoverEnter);
        baseObject.addOnHoverLeaveDelegate(onHoverLeave);
      }
    }

    /// <summary>
    /// Discards every spot currently held by the manager, clears the selected dot, and then creates
    /// one fresh spot per dot. Entities without a DotComponent are ignored entirely.
    /// </summary>
    public static void RebuildSpotsFromDots(Entity entity, ISpotManager spotManager)
    {
      DotComponent dotComponent = entity.GetComponent<DotComponent>(DotComponent.index);
      if (dotComponent != null)
      {
        ActionList<Spot> spots = spotManager.GetSpotsForDots();
        IGenericIndexed<Dot> dots;
        // Walks backward so that each removeAt(i) takes the last element and the indices still to
        // visit stay valid. Each removed spot is destroyed before the next one.
        for (int i = spots.size() - 1; i >= 0; i--)
        {
          spots.removeAt(i).destroy();
        }
        spots.clear();
        if (spotManager != null)
        {
          spotManager.ClearSelectedDot();
        }
        dots = dotComponent.GetDots();
        for (int j = 0; j < dots.size(); j++)
        {
          spotManager.CreateSpotForDot(entity, dots.get(j));
        }
      }
    }

    /// <summary>
    /// Showing only creates a spot for each dot and does not clear the manager's list first. Hiding
    /// performs the same teardown as RebuildSpotsFromDots.
    /// </summary>
    public static void SetDotsVisible(Entity entity, bool visible, ISpotManager spotManager)
    {
      DotComponent dotComponent = entity.GetComponent<DotComponent>(DotComponent.index);
      if (dotComponent != null)
      {
        IGenericIndexed<Dot> dots = dotComponent.GetDots();
        int i;
        if (visible)
        {
          for (i = 0; i < dots.size(); i++)
          {
            spotManager.CreateSpotForDot(entity, dots.get(i));
          }
          return;
        }
        ActionList<Spot> spots = spotManager.GetSpotsForDots();
        for (int j = spots.size() - 1; j >= 0; j--)
        {
          spots.removeAt(j).destroy();
        }
        spots.clear();
        if (spotManager != null)
        {
          spotManager.ClearSelectedDot();
        }
      }
    }

    /// <summary>
    /// Hiding always runs. Showing runs only when the "ShowHotzoneCheckbox" config flag is set,
    /// which defaults to false. Only animator parts whose type is hotzone are changed.
    /// </summary>
    public static void SetHotzoneAlpha(ForwardingEntity entity, bool show)
    {
      if (!show || LevelEditorConfig.GetBool("ShowHotzoneCheckbox", false))
      {
        MeshAnimationComponent meshAnimation = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
        if (meshAnimation != null && meshAnimation.Animator() != null)
        {
          List<SequencePart> parts = meshAnimation.Animator().getParts();
          for (int i = 0; i < parts.Count; i++)
          {
            if (parts[i].mySequencePart.PartType == PartTypeEnum.hotzone)
            {
              if (!show)
              {
                parts[i].mySequencePart.rendererHolder.setAlpha(0f);
              }
              else
              {
                // Shown hotzones are drawn half transparent. updateShader follows in both cases so
                // the new alpha takes effect.
                parts[i].mySequencePart.rendererHolder.setAlpha(0.5f);
              }
              parts[i].mySequencePart.rendererHolder.updateShader();
            }
          }
        }
      }
    }

    /// <summary>
    /// Clones the entity, turns hover on for the copy, and places it at the source's x/y plus the
    /// offset. For example, a source at (10, 5) with offset (2, -1) gives a clone at (12, 4). The
    /// default offset leaves the clone on top of the source.
    /// </summary>
    public static ForwardingEntity CloneWithOffset(ForwardingEntity entity, Vector2 offset = default(Vector2))
    {
      ForwardingEntity clone = ni.utils.EntityUtils.cloneEntity(entity);
      SetHoverEnabled((Entity)clone, true);
      ObjectTransform sourceTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
      ObjectTransform cloneTransform = clone.GetComponent<ObjectTransform>(ObjectTransform.index);
      cloneTransform.x = sourceTransform.x + offset.x;
      cloneTransform.y = sourceTransform.y + offset.y;
      return clone;
    }

    /// <summary>
    /// For a spot, showing attaches a new child named "selector" and hiding destroys the child
    /// found by that same name, so the name must match in both places. When a manager is given, the
    /// dot spots follow the same visibility and the method returns.
    /// </summary>
    public static void SetSelectorVisible(Entity entity, bool visible, ISpotManager spotManager)
    {
      SpotComponent spotComponent = entity.GetComponent<SpotComponent>(SpotComponent.index);
      if (spotComponent != null)
      {
        if (visible)
        {
          Spot spot = BaseObject.createObject<Spot>(null, true);
          spot.name = "selector";
          spot.setup(0.26f, false);
          spot.setType(3);
          spotComponent.mySpot.addChild(spot, new Vector3(), false);
          // Sets the child's local z slightly off its parent after addChild has placed it at the
          // origin.
          spot.transform.localPosition = new Vector3(0f, 0f, 0.001f);
        }
        else
        {
          Spot childByName = spotComponent.mySpot.getChildByName<Spot>("selector");
          if (childByName != null)
          {
            childByName.destroy();
          }
        }
        if (spotManager != null)
        {
          SpotEditorUtils.SetDotsVisible(entity, visible, spotManager);
          return;
        }
      }
      // Only entities without a SpotComponent get here with a non-null manager. For them, dots are
      // toggled only when a MeshAnimationComponent is present.
      if (spotManager != null && entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index) != null)
      {
        SpotEditorUtils.SetDotsVisible(entity, visible, spotManager);
      }
    }
  }
}
