/*
 * Drives an editor panel with three indicators that show whether game-object descriptors exist for
 * the single selected entity. onCreated loads the panel and finds the three indicators by name,
 * and GetWindowWidth then recolors them. For each of three lookup keys built from the object's
 * name, its sequence and its NameComponent data, a found descriptor turns the indicator green and
 * makes it clickable. The click opens the descriptor's file. A missing descriptor turns the
 * indicator red and removes its collider. The nested opener classes each hold one file name so the
 * click callback can open it later.
 */
using System;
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
using EditorEvents2;

namespace CameraEffects
{
  public class DescriptorIndicator : FoldableComponent
  {
    /// <summary>
    /// Panel layout loaded once in onCreated.
    /// </summary>
    private readonly static Str strEditorDescriptorIndicatorPanelPath = Str.create("Data/Windows/EditorDescriptorIndicatorPanel");
    private MeshAnimatorObject myDescriptorIndicatorName;
    private MeshAnimatorObject myDescriptorIndicatorSequence;
    private MeshAnimatorObject myDescriptorIndicatorObjName;

    /// <summary>
    /// The indicators are looked up only after the panel is loaded and added as a child, since they
    /// are children of that panel.
    /// </summary>
    protected override void onCreated()
    {
      this.myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>("DescriptorIndicatorPanel");
      this.myPanel.loadFromFile(DescriptorIndicator.strEditorDescriptorIndicatorPanelPath);
      this.addChild(this.myPanel, new Vector3(), false);
      this.myDescriptorIndicatorName = this.getChildByName<MeshAnimatorObject>("DescriptorIndicatorName");
      this.myDescriptorIndicatorSequence = this.getChildByName<MeshAnimatorObject>("DescriptorIndicatorSequence");
      this.myDescriptorIndicatorObjName = this.getChildByName<MeshAnimatorObject>("DescriptorIndicatorObjName");
    }

    /// <summary>
    /// Does nothing unless exactly one entity is selected and it has a MeshAnimationComponent. The
    /// keys are name, name#sequence, and name#sequence$data. For example, name "door", current
    /// sequence "open" and data "front" give "door", "door#open" and "door#open$front".
    /// </summary>
    public void GetWindowWidth()
    {
      SequenceFileOpener sequenceFileOpener;
      NameFileOpener nameFileOpener;
      string str;
      ObjNameFileOpener objNameFileOpener = null;
      Entity entity = SelectionManager.GetSingleSelected();
      if (entity == null)
      {
        return;
      }
      MeshAnimationComponent meshAnimation = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
      if (meshAnimation == null)
      {
        return;
      }
      NameComponent nameComponent = SelectionManager.GetSingleSelected().GetComponent<NameComponent>(NameComponent.index);
      ObjectTransform objectTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
      Str name = objectTransform.GetBaseObject().getName();
      // A MeshAnimator base object supplies its current sequence name. Any other kind of object
      // uses the fixed sequence "play0".
      if (objectTransform.GetBaseObject() as MeshAnimator != null)
      {
        str = string.Concat(name.String, "#", meshAnimation.Animator().getCurrentSequenceName(false));
      }
      else
      {
        str = string.Concat(name.String, "#play0");
      }
      string str2 = string.Concat(str, "$", nameComponent.NameComponentData);
      // The fullest key, with the NameComponent data appended, drives the ObjName indicator.
      GameObjectDescriptor gameObjectDescriptor1 = GameContext.gameObjectDescriptorManager.getGameObjectDescriptor(Str.create(str2));
      if (gameObjectDescriptor1 != null)
      {
        MeshAnimator myMeshAnimator = this.myDescriptorIndicatorObjName.myMeshAnimator;
        myMeshAnimator.rendererHolder.setColor(Color.green);
        ResourceHandle<Texture> variable = GameContext.resourceManager.GetResource<Texture>(SystemStrings.str_whitePixelPath);
        myMeshAnimator.rendererHolder.setTexture(variable.GetObject());
        myMeshAnimator.rendererHolder.updateShader();
        // Adding a collider makes the green indicator clickable. The red branch removes it so
        // missing descriptors cannot be clicked.
        myMeshAnimator.addCollider(null);
        nameFileOpener = new NameFileOpener()
        {
          file = GameContext.getApp().getGameDataModel().getGameObjectDescriptorFileName(gameObjectDescriptor1)
        };
        myMeshAnimator.setLBClickListener(new ActionCallback(nameFileOpener.Open));
      }
      else
      {
        MeshAnimator meshAnimatorRenderingHolder = this.myDescriptorIndicatorObjName.myMeshAnimator;
        meshAnimatorRenderingHolder.rendererHolder.setColor(Color.red);
        ResourceHandle<Texture> variable1 = GameContext.resourceManager.GetResource<Texture>(SystemStrings.str_whitePixelPath);
        meshAnimatorRenderingHolder.rendererHolder.setTexture(variable1.GetObject());
        meshAnimatorRenderingHolder.rendererHolder.updateShader();
        meshAnimatorRenderingHolder.removeCollider();
      }
      // The name#sequence key without the data suffix drives the Sequence indicator.
      GameObjectDescriptor gameObjectDescriptor2 = GameContext.gameObjectDescriptorManager.getGameObjectDescriptor(Str.create(str));
      if (gameObjectDescriptor2 != null)
      {
        MeshAnimator variable191 = this.myDescriptorIndicatorSequence.myMeshAnimator;
        variable191.rendererHolder.setColor(Color.green);
        ResourceHandle<Texture> variable2 = GameContext.resourceManager.GetResource<Texture>(SystemStrings.str_whitePixelPath);
        variable191.rendererHolder.setTexture(variable2.GetObject());
        variable191.rendererHolder.updateShader();
        variable191.addCollider(null);
        sequenceFileOpener = new SequenceFileOpener()
        {
          file = GameContext.getApp().getGameDataModel().getGameObjectDescriptorFileName(gameObjectDescriptor2)
        };
        variable191.setLBClickListener(new ActionCallback(sequenceFileOpener.Open));
      }
      else
      {
        MeshAnimator meshAnimatorRenderingHolder1 = this.myDescriptorIndicatorSequence.myMeshAnimator;
        meshAnimatorRenderingHolder1.rendererHolder.setColor(Color.red);
        ResourceHandle<Texture> variable3 = GameContext.resourceManager.GetResource<Texture>(SystemStrings.str_whitePixelPath);
        meshAnimatorRenderingHolder1.rendererHolder.setTexture(variable3.GetObject());
        meshAnimatorRenderingHolder1.rendererHolder.updateShader();
        meshAnimatorRenderingHolder1.removeCollider();
      }
      // The bare object name drives the Name indicator. This is the last check, so both of its
      // branches end the method.
      GameObjectDescriptor gameObjectDescriptor = GameContext.gameObjectDescriptorManager.getGameObjectDescriptor(name);
      if (gameObjectDescriptor != null)
      {
        MeshAnimator meshAnimatorRenderingHolder2 = this.myDescriptorIndicatorName.myMeshAnimator;
        meshAnimatorRenderingHolder2.rendererHolder.setColor(Color.green);
        ResourceHandle<Texture> variable4 = GameContext.resourceManager.GetResource<Texture>(SystemStrings.str_whitePixelPath);
        meshAnimatorRenderingHolder2.rendererHolder.setTexture(variable4.GetObject());
        meshAnimatorRenderingHolder2.rendererHolder.updateShader();
        meshAnimatorRenderingHolder2.addCollider(null);
        objNameFileOpener = new ObjNameFileOpener()
        {
          file = GameContext.getApp().getGameDataModel().getGameObjectDescriptorFileName(gameObjectDescriptor)
        };
        meshAnimatorRenderingHolder2.setLBClickListener(new ActionCallback(objNameFileOpener.Open));
        return;
      }
      MeshAnimator variable341 = this.myDescriptorIndicatorName.myMeshAnimator;
      variable341.rendererHolder.setColor(Color.red);
      ResourceHandle<Texture> variable342 = GameContext.resourceManager.GetResource<Texture>(SystemStrings.str_whitePixelPath);
      variable341.rendererHolder.setTexture(variable342.GetObject());
      variable341.rendererHolder.updateShader();
      variable341.removeCollider();
    }

    /// <summary>
    /// Holds the descriptor file name for the click callback. Open builds the path as the
    /// application data folder, a slash, the file name, then ".txt".
    /// </summary>
    private sealed class NameFileOpener
    {
      public string file;

      internal void Open()
      {
        FileExplorerLauncher.openFile(Application.dataPath + "/" + this.file + ".txt");
      }
    }

    /// <summary>
    /// Same path rule as NameFileOpener, used for the Sequence indicator's click.
    /// </summary>
    private sealed class SequenceFileOpener
    {
      public string file;

      internal void Open()
      {
        FileExplorerLauncher.openFile(Application.dataPath + "/" + this.file + ".txt");
      }
    }

    /// <summary>
    /// Same path rule again, used for the Name indicator's click.
    /// </summary>
    private sealed class ObjNameFileOpener
    {
      public string file;

      internal void Open()
      {
        FileExplorerLauncher.openFile(Application.dataPath + "/" + this.file + ".txt");
      }
    }
  }
}
