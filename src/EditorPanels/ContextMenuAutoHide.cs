/*
 * Hides the context menu when a click lands anywhere outside it. Each update checks whether some
 * window was clicked while the mouse is not deeply over this menu. If so, it schedules Hide as a
 * job with zero delay rather than deactivating the menu inside its own update callback.
 */
using UnityEngine;
using ni.ui;
using ni.ui.controls;
using ni.events;
using ni.game.spots;
using App;
using EditorWindows;
using Editor;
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

namespace EditorPanels
{
  public class ContextMenuAutoHide : ContextMenuControl
  {
    protected override void onUpdateEvent()
    {
      base.onUpdateEvent();
      if (!this.isMouseHoveredDeeply() && GameContext.windowManager.isAnyClicked())
      {
        GameContext.jobProcessor.Schedule(0, new VoidAction(this.Hide), "context menu", false, 0);
      }
    }

    private void Hide()
    {
      this.setActive(false);
    }
  }
}
