/*
 * Stacks FoldableComponent panels top-down in one list. Each added property is placed at the
 * running y, and the running y then moves down by that property's height. Clearing resets and
 * deactivates every property and empties the list. SetAllEnabled passes one flag to every
 * property's OnFoldChanged.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.ui;
using ni.ui.controls;
using ni.events;
using ni.game.spots;
using App;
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

namespace EditorWindows
{
  public class PropertyListPanel : UIWindowBase
  {
    protected readonly List<FoldableComponent> myPropertyList = new List<FoldableComponent>();

    /// <summary>
    /// Running y for the next property. It only decreases as properties are added.
    /// </summary>
    protected float myCurrentComponentY;

    public virtual void Reset()
    {
      this.ClearProperties();
    }

    public virtual void ClearProperties()
    {
      foreach (FoldableComponent variable in this.myPropertyList)
      {
        variable.reset();
        variable.setActive(false);
      }
      this.myPropertyList.Clear();
    }

    public void AddProperty(FoldableComponent property)
    {
      // Each later property sits 0.01 further forward in z. For example, the first is at -0.1, the
      // second at -0.09 and the third at -0.08.
      property.transform.localPosition = new Vector3(0, this.myCurrentComponentY, -0.1f + (float)this.myPropertyList.Count * 0.01f);
      this.myPropertyList.Add(property);
      property.setActive(true);
      this.myCurrentComponentY = this.myCurrentComponentY - property.GetPanelHeight();
    }

    public virtual void SetAllEnabled(bool enabled = true)
    {
      foreach (FoldableComponent variable in this.myPropertyList)
      {
        variable.OnFoldChanged(enabled);
      }
    }
  }
}
