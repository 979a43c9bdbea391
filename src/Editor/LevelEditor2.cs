/*
 * Runs the in-game level editor. It routes mouse, keyboard, rubber-band and dot events to
 * selection, movement, layer changes, cloning, the clipboard and deletion of level entities. After
 * each edit it writes the whole level to a numbered JSON snapshot folder, which gives the undo
 * history. The context menu, shortcuts, clipboard, snapshot lists and main window are static and
 * outlive each editor instance, so shortcut lambdas reach the current instance through
 * DebugTools.GetLevelEditor(). After every level load, EnterEditor must run again to reattach
 * interaction callbacks to all entities. Dots on entities get draggable Spot markers with optional
 * previews built from game object descriptors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App;
using Audio;
using Collections;
using EditorEvents;
using EditorEvents2;
using EditorPanels;
using EditorWindows;
using Hooks;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.spots;
using ni.leveleditor;
using ni.manuscript;
using ni.serialization;
using ni.ui;
using ni.ui.borders;
using ni.ui.controls;
using ni.ui.dragdrop;
using ni.ui.shortcuts;
using ni.utils;
using ni.utils.debug.gizmos;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace Editor
{
    public class LevelEditor2 : DestroyableHook, ISpotManager
    {
        /// <summary>
        /// Created once in EnterEditor and kept as a persistent object, so it survives level
        /// reloads. The static RefreshSelection and the shortcut lambdas use it directly, so they
        /// rely on EnterEditor having already run in editor mode.
        /// </summary>
        public static LevelEditorWindow2 levelEditorMainWindow = null;
        /// <summary>
        /// Created lazily by SetTechnicalUiVisible and parented to the level object. It stays null
        /// until the overlay is first shown.
        /// </summary>
        private MeshAnimator myTechnicalUISprite = null;
        private BorderTiled myBorder = null;
        /// <summary>
        /// Spot markers for entity dots, each named with its dot's id as a string.
        /// RemoveSpotForDot, FindSpotForDot and SelectDot match on that name with a linear search.
        /// </summary>
        private readonly ActionList<Spot> mySpotsForDots = new ActionList<Spot>(8);
        /// <summary>
        /// Set by the DotSelectedEvent listener. While it is non-null and an entity is selected,
        /// Delete removes this dot instead of deleting entities.
        /// </summary>
        public Dot mySelectedDot = null;

        /// <summary>
        /// Hidden persistent parent that keeps copied entities out of the level between copy and
        /// paste. GetClipboardHolder creates it on first use.
        /// </summary>
        private static BaseObject myClipboardHolder = null;
        /// <summary>
        /// Copies held for pasting. They are removed from the level and deactivated, and each paste
        /// clones them again, so the same clipboard can be pasted repeatedly.
        /// </summary>
        private readonly static ActionList<ForwardingEntity> myClipboardEntities = new ActionList<ForwardingEntity>(8);
        private static readonly Str strShortcutCameraZoomOut = Str.create("camera.zoom.out");
        private static readonly Str strShortcutCameraZoomIn = Str.create("camera.zoom.in");
        private static readonly Str str_editor_original_level_position = Str.create("editor.original.level.position");
        /// <summary>
        /// Checked by TrySaveLevel and SaveLevel; EnterEditor resets it to true on every entry.
        /// </summary>
        public bool myIsSaveLevelAllowed = true;

        /// <summary>
        /// While true, mouse clicks, rubber-band selection, dot selection, zoom and the guarded
        /// shortcuts are all ignored.
        /// </summary>
        public static bool myIsMovingLevel = false;

        /// <summary>
        /// Static, so the mode passed to the most recently constructed editor applies to every
        /// reader.
        /// </summary>
        public static bool myLevelMode = true;
        /// <summary>
        /// Guards init so the shortcuts and the selection listener are registered only once per
        /// process, however many editor instances are created.
        /// </summary>
        private static bool myInited = false;
        /// <summary>
        /// Set by SaveSnapshot and by the dot drag callback, and cleared by SaveLevel.
        /// </summary>
        private bool myIsDirty = false;

        private bool myIsPipetteMode = false;

        public static RubberBand myRubberBand;
        private static ContextMenuAutoHide myContextMenu;
        /// <summary>
        /// True from the moment an Alt-drag clones the selection until that drag ends, so one drag
        /// produces only one clone.
        /// </summary>
        private bool myCloneDone;
        /// <summary>
        /// True during an entity drag; SelectDot ignores dot clicks while it is set.
        /// </summary>
        private bool myDrapDropInProcess;
        /// <summary>
        /// Uniform scale applied to the level object for zoom. Screen-space positions and deltas
        /// are divided by it to get level units. The zoom-out shortcut keeps it at 0.05 or above,
        /// and EnterEditor resets it to 1.
        /// </summary>
        private float myEditorScale = 1f;
        /// <summary>
        /// Drag delta seen at the previous step after an Alt-clone; it is subtracted from the next
        /// delta so only the difference is applied.
        /// </summary>
        private Vector3 myLastDelta = Vector3.zero;

        /// <summary>
        /// Builds the shared context menu once, runs the static init, and registers this instance's
        /// mouse, scene, rubber-band and dot listeners. The checkbox items write straight to
        /// LevelEditorConfig, which CreateSpotForDot and CreateSelectorSpot read the next time
        /// spots are built.
        /// </summary>
        public LevelEditor2(bool levelMode) : base(null)
        {
            myLevelMode = levelMode;
            // The menu is static and persistent, so it is built only by the first editor instance
            // and reused by later ones. Its initial checkbox states come from the config at that
            // moment.
            if (myContextMenu == null)
            {
                myContextMenu = BaseObject.createObject<ContextMenuAutoHide>(null, true);
                GameContext.addPersistentObject(myContextMenu);
                myContextMenu.addCheckboxItem("Show Selectors", LevelEditorConfig.GetBool("ShowSelectorsCheckbox", false), control =>
                {
                    LevelEditorConfig.SetBool("ShowSelectorsCheckbox", ((CheckboxControl)control).isChecked(), true);
                });
                myContextMenu.addCheckboxItem("Show dots", LevelEditorConfig.GetBool("ShowDotsCheckbox", false), control =>
                {
                    LevelEditorConfig.SetBool("ShowDotsCheckbox", ((CheckboxControl)control).isChecked(), true);
                });
                myContextMenu.addCheckboxItem("Show hover hotzone", LevelEditorConfig.GetBool("ShowHoverHotzone", false), control =>
                {
                    LevelEditorConfig.SetBool("ShowHoverHotzone", ((CheckboxControl)control).isChecked(), true);
                });
                // The menu starts hidden; OnMouseClick activates it on a non-left click.
                myContextMenu.layout();
                myContextMenu.setActive(false);
            }
            init();
            IListenerHolder mouseClickListener = GameContext.eventRouter.registerListener<MouseClickEvent>(OnMouseClick);
            LayerState.ResetLayerFlags();
            // Reapplies the stored technical-UI visibility after each scene load in editor mode.
            // The overlay sprite is a child of the level object.
            GameContext.eventRouter.registerListener<SceneLoadedEvent>(event_ =>
            {
                if (GameContext.isEditorMode())
                {
                    DebugTools.GetLevelEditor().SetTechnicalUiVisible(LevelEditorConfig.GetBool("ShowTechnicalUI", true));
                }
            });
            IListenerHolder rubberBandListener = GameContext.eventRouter.registerListener<RubberBandSelectionEvent>(OnRubberBandSelection);
            // Dot clicks arrive here through the DotSelectedEvent fired by SelectDot. The dot is
            // stored on the current editor instance and the properties window is shown, unless the
            // level is being moved.
            IListenerHolder clickOnDotListener = GameContext.eventRouter.registerListener<DotSelectedEvent>(event_ =>
            {
                if (!GameContext.isEditorMode() || myIsMovingLevel)
                {
                    return;
                }
                DebugTools.GetLevelEditor().mySelectedDot = event_.dot;
                levelEditorMainWindow.SetAdditionalWindowType(AdditionalWindowType.PROPERTIES);
                levelEditorMainWindow.UpdateMainPanelState();
            });
            // Removes the three stored listeners when this hook is destroyed, for example by
            // EnterEditor when it takes its leaving branch.
            addHandler(() =>
            {
                clickOnDotListener.unlisten();
                rubberBandListener.unlisten();
                mouseClickListener.unlisten();
            }, null);
        }

        /// <summary>
        /// Registers the process-wide selection listener and every editor shortcut. Because init
        /// runs only once, the lambdas reach the live editor through DebugTools.GetLevelEditor()
        /// instead of capturing an instance.
        /// </summary>
        private static void init()
        {
            if (myInited)
            {
                return;
            }
            myInited = true;
            GameContext.eventRouter.registerListener<SelectionChangedEvent>(event_ =>
            {
                RefreshSelection(event_.selected);
            });
            // Shared guard for the arrow, layer-order and mesh animator panel shortcuts. It blocks
            // them while the level is moving, while text is being typed, outside editor mode, and
            // when nothing is selected.
            BoolFunc canRunShortcut = () =>
            {
                if (myIsMovingLevel || GameContext.TEXT_INPUT_MODE || !GameContext.isEditorMode())
                {
                    return false;
                }
                if (SelectionManager.GetSelectedCount() == 0)
                {
                    return false;
                }
                return true;
            };
            // Four clone shortcuts duplicate the selection offset by 0.1 in the arrow's direction.
            // CloneSelection selects the clones and saves a snapshot itself, so these shortcuts
            // pass no trailing callback.
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.LeftArrow, Str.create("editor.clone.left"), false, true, false, () =>
            {
                DebugTools.GetLevelEditor().CloneSelection(new Vector2(-0.1f, 0f), true, true);
            }, canRunShortcut, false, null));
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.RightArrow, Str.create("editor.clone.right"), false, true, false, () =>
            {
                DebugTools.GetLevelEditor().CloneSelection(new Vector2(0.1f, 0f), true, true);
            }, canRunShortcut, false, null));
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.UpArrow, Str.create("editor.clone.up"), false, true, false, () =>
            {
                DebugTools.GetLevelEditor().CloneSelection(new Vector2(0f, 0.1f), true, true);
            }, canRunShortcut, false, null));
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.DownArrow, Str.create("editor.clone.down"), false, true, false, () =>
            {
                DebugTools.GetLevelEditor().CloneSelection(new Vector2(0f, -0.1f), true, true);
            }, canRunShortcut, false, null));
            // This group passes true to MoveEntity, which multiplies the 0.01 step by ten, so each
            // press moves 0.1 level units. Only the single selected entity is moved, and the
            // trailing callback saves an undo snapshot.
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.LeftArrow, Str.create("editor.move.shift.left"), false, false, true, () =>
            {
                Entity entity = SelectionManager.GetSingleSelected();
                DebugTools.GetLevelEditor().MoveEntity(entity, true, -0.01f, 0f);
                levelEditorMainWindow.updateTransformProperty();
            }, canRunShortcut, true, () =>
            {
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }));
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.RightArrow, Str.create("editor.move.shift.right"), false, false, true, () =>
            {
                Entity entity = SelectionManager.GetSingleSelected();
                DebugTools.GetLevelEditor().MoveEntity(entity, true, 0.01f, 0f);
                levelEditorMainWindow.updateTransformProperty();
            }, canRunShortcut, true, () =>
            {
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }));
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.UpArrow, Str.create("editor.move.shift.up"), false, false, true, () =>
            {
                Entity entity = SelectionManager.GetSingleSelected();
                DebugTools.GetLevelEditor().MoveEntity(entity, true, 0f, 0.01f);
                levelEditorMainWindow.updateTransformProperty();
            }, canRunShortcut, true, () =>
            {
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }));
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.DownArrow, Str.create("editor.move.shift.down"), false, false, true, () =>
            {
                Entity entity = SelectionManager.GetSingleSelected();
                DebugTools.GetLevelEditor().MoveEntity(entity, true, 0f, -0.01f);
                levelEditorMainWindow.updateTransformProperty();
            }, canRunShortcut, true, () =>
            {
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }));
            // Same moves without the tenfold multiplier, so each press moves 0.01 level units.
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.LeftArrow, Str.create("editor.move.left"), false, false, false, () =>
            {
                Entity entity = SelectionManager.GetSingleSelected();
                DebugTools.GetLevelEditor().MoveEntity(entity, false, -0.01f, 0f);
                levelEditorMainWindow.updateTransformProperty();
            }, canRunShortcut, true, () =>
            {
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }));
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.RightArrow, Str.create("editor.move.right"), false, false, false, () =>
            {
                Entity entity = SelectionManager.GetSingleSelected();
                DebugTools.GetLevelEditor().MoveEntity(entity, false, 0.01f, 0f);
                levelEditorMainWindow.updateTransformProperty();
            }, canRunShortcut, true, () =>
            {
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }));
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.UpArrow, Str.create("editor.move.up"), false, false, false, () =>
            {
                Entity entity = SelectionManager.GetSingleSelected();
                DebugTools.GetLevelEditor().MoveEntity(entity, false, 0f, 0.01f);
                levelEditorMainWindow.updateTransformProperty();
            }, canRunShortcut, true, () =>
            {
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }));
            GameContext.shortcutManager.addShortcut(new Shortcut(KeyCode.DownArrow, Str.create("editor.move.down"), false, false, false, () =>
            {
                Entity entity = SelectionManager.GetSingleSelected();
                DebugTools.GetLevelEditor().MoveEntity(entity, false, 0f, -0.01f);
                levelEditorMainWindow.updateTransformProperty();
            }, canRunShortcut, true, () =>
            {
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }));
            // Flips the stored global spot visibility, syncs the main panel checkbox if the panel
            // exists, and applies the new flag to every spot entity.
            GameContext.shortcutManager.registerShortcutAction(Str.create("editor.showspots"), () =>
            {
                bool flag = !LevelEditorConfig.GetBool("GlobalShowSpotsCheckbox", false);
                if (LevelEditorWindow2.myMainPanel != null)
                {
                    LevelEditorWindow2.myMainPanel.SetShowSpotsChecked(flag);
                }
                SetSpotsVisible(flag);
            }, null, false);
            // Acts only while the layers window is open. Swaps the current layer's contents with
            // the layer below and makes that layer current, e.g. layer 3 becomes 2; layer 0 cannot
            // go lower.
            GameContext.shortcutManager.registerShortcutAction(Str.create("editor.swaplayer.down"), () =>
            {
                if (levelEditorMainWindow.GetCurrentAdditionalWindowType() != AdditionalWindowType.LAYERS)
                {
                    return;
                }
                EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
                int num = LayerState.GetCurrentLayer();
                if (num > 0)
                {
                    levelObject.swapLayers(num, num - 1);
                    LayerState.SetCurrentLayer(num - 1, true);
                    DebugTools.GetLevelEditor().SaveSnapshot(true);
                }
            }, null, false);
            // Builds a composite animation from the selection. Spot entities are dropped first,
            // iterating backwards so RemoveAt does not shift entries still to be checked. The
            // action stops if 0 or more than 20 entities remain.
            GameContext.shortcutManager.registerShortcutAction(Str.create("part.add"), () =>
            {
                List<ForwardingEntity> selectedEntities = new List<ForwardingEntity>(10);
                selectedEntities.AddRange(SelectionManager.GetSelectedObjects());
                for (int i = selectedEntities.Count - 1; i >= 0; i--)
                {
                    if (selectedEntities[i].GetComponent<NameComponent>(NameComponent.index).GameObjectType() == Str.create("Spot"))
                    {
                        selectedEntities.RemoveAt(i);
                    }
                }
                if (selectedEntities.Count == 0 || selectedEntities.Count > 20)
                {
                    return;
                }
                // Composite creation waits for the dialog's action button. It uses the filtered
                // list captured when the shortcut fired, not the selection at confirm time.
                EditBoxConfirmationWindow confirmationWindow = GameContext.windowManager.openWindowWithFog<EditBoxConfirmationWindow>(Str.create("Data/Windows/ConfirmationWithField"), WindowType.System, null);
                confirmationWindow.setFirstText("Имя нового объекта");
                confirmationWindow.setActionButtonText("%YES_BTN%");
                confirmationWindow.setCancelButtonText("%NO_BTN%");
                confirmationWindow.setActionDelegate(() =>
                {
                    string compositeName = confirmationWindow.getTextFieldValue();
                    confirmationWindow.destroy();
                    DebugTools.GetLevelEditor().CreateComposite(selectedEntities, compositeName);
                });
            }, null, false);
            // Mirror of swaplayer.down. The top layer index is LayersNumber() - 1, so with 10
            // layers, layer 9 cannot move up.
            GameContext.shortcutManager.registerShortcutAction(Str.create("editor.swaplayer.up"), () =>
            {
                if (levelEditorMainWindow.GetCurrentAdditionalWindowType() != AdditionalWindowType.LAYERS)
                {
                    return;
                }
                EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
                int num = LayerState.GetCurrentLayer();
                if (num < GameSettings.LayersNumber() - 1)
                {
                    levelObject.swapLayers(num, num + 1);
                    LayerState.SetCurrentLayer(num + 1, true);
                    DebugTools.GetLevelEditor().SaveSnapshot(true);
                }
            }, null, false);
            // Saving goes through TrySaveLevel, so the permission check and the reload afterwards
            // both apply.
            GameContext.shortcutManager.registerShortcutAction(Str.create("save.level"), () =>
            {
                DebugTools.GetLevelEditor().TrySaveLevel();
            }, null, false);
            // Moves each selected entity one step up in draw order within its own layer, then
            // records one snapshot for the whole batch.
            GameContext.shortcutManager.registerShortcutAction(Str.create("editor.move.upinlayer"), () =>
            {
                List<ForwardingEntity> ugoList = SelectionManager.GetSelectedObjects();
                EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
                for (int i = 0; i < ugoList.Count; i++)
                {
                    levelObject.moveEntityUpOnLayer(ugoList[i]);
                }
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }, canRunShortcut, false);
            GameContext.shortcutManager.registerShortcutAction(Str.create("editor.move.downinlayer"), () =>
            {
                List<ForwardingEntity> ugoList = SelectionManager.GetSelectedObjects();
                EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
                for (int i = 0; i < ugoList.Count; i++)
                {
                    levelObject.moveEntityDownOnLayer(ugoList[i]);
                }
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }, canRunShortcut, false);
            // Top and bottom hand the whole selection list to the level object in one call.
            GameContext.shortcutManager.registerShortcutAction(Str.create("editor.move.topinlayer"), () =>
            {
                EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
                levelObject.moveEntityTopOnLayer(SelectionManager.GetSelectedObjects());
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }, canRunShortcut, false);
            GameContext.shortcutManager.registerShortcutAction(Str.create("editor.move.bottominlayer"), () =>
            {
                EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
                levelObject.moveEntityBottomOnLayer(SelectionManager.GetSelectedObjects());
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            }, canRunShortcut, false);
            // These four shortcut ids drive the mesh animator panel: toggle, reset, stop and sync.
            GameContext.shortcutManager.registerShortcutAction(Str.create("prev.camera"), () =>
            {
                levelEditorMainWindow.ToggleMeshAnimatorPanel();
            }, canRunShortcut, false);
            GameContext.shortcutManager.registerShortcutAction(Str.create("next.camera"), () =>
            {
                levelEditorMainWindow.ResetMeshAnimatorPanel();
            }, canRunShortcut, false);
            GameContext.shortcutManager.registerShortcutAction(Str.create("prev.sequence"), () =>
            {
                levelEditorMainWindow.StopMeshAnimatorPanel();
            }, canRunShortcut, false);
            GameContext.shortcutManager.registerShortcutAction(Str.create("next.sequence"), () =>
            {
                levelEditorMainWindow.SyncMeshAnimatorPanel();
            }, canRunShortcut, false);
            // Resets zoom to 1 and recentres the level at the origin, keeping its z. This is
            // allowed whenever the editor is active and the level is not moving, even with nothing
            // selected.
            GameContext.shortcutManager.registerShortcutAction(str_editor_original_level_position, () =>
            {
                DebugTools.GetLevelEditor().myEditorScale = 1f;
                LevelObject.getLevelObject().transform.localScale = new Vector3(DebugTools.GetLevelEditor().myEditorScale, DebugTools.GetLevelEditor().myEditorScale, 1f);
                LevelObject.getLevelObject().transform.localPosition = new Vector3(0f, 0f, LevelObject.getLevelObject().transform.localPosition.z);
            }, () =>
            {
                return GameContext.isEditorMode() && !myIsMovingLevel;
            }, true);
            // Zooms out in steps of 0.05 with a floor of 0.05; from 0.07, one press gives 0.02,
            // which is clamped to 0.05. The graph rebuild is scheduled as a job rather than run
            // inline.
            GameContext.shortcutManager.registerShortcutAction(strShortcutCameraZoomOut, () =>
            {
                DebugTools.GetLevelEditor().myEditorScale = DebugTools.GetLevelEditor().myEditorScale - 0.05f;
                if (DebugTools.GetLevelEditor().myEditorScale < 0.05f)
                {
                    DebugTools.GetLevelEditor().myEditorScale = 0.05f;
                }
                LevelObject.getLevelObject().transform.localScale = new Vector3(DebugTools.GetLevelEditor().myEditorScale, DebugTools.GetLevelEditor().myEditorScale, 1f);
                GameContext.jobProcessor.Schedule(0, () =>
                {
                    ((EELevelObject)LevelObject.getLevelObject()).buildGraph();
                }, "BuildGraphJob", false, 0);
            }, () =>
            {
                return GameContext.isEditorMode() && !myIsMovingLevel;
            }, true);
            // Zoom in has no upper limit: 1.0 becomes 1.05, then 1.10, and so on.
            GameContext.shortcutManager.registerShortcutAction(strShortcutCameraZoomIn, () =>
            {
                DebugTools.GetLevelEditor().myEditorScale = DebugTools.GetLevelEditor().myEditorScale + 0.05f;
                LevelObject.getLevelObject().transform.localScale = new Vector3(DebugTools.GetLevelEditor().myEditorScale, DebugTools.GetLevelEditor().myEditorScale, 1f);
                GameContext.jobProcessor.Schedule(0, () =>
                {
                    ((EELevelObject)LevelObject.getLevelObject()).buildGraph();
                }, "BuildGraphJob", false, 0);
            }, () =>
            {
                return GameContext.isEditorMode() && !myIsMovingLevel;
            }, true);
        }

        public bool IsDirty()
        {
            return myIsDirty;
        }

        public void SetDirty(bool dirty)
        {
            myIsDirty = dirty;
        }

        public bool IsPipetteMode()
        {
            return myIsPipetteMode;
        }

        public void SetPipetteMode(bool pipetteMode)
        {
            myIsPipetteMode = pipetteMode;
        }

        /// <summary>
        /// A successful save is followed by a full reload, so the editor restarts from the file
        /// just written. When saving is disallowed, a system info window is shown and nothing is
        /// written.
        /// </summary>
        public void TrySaveLevel()
        {
            if (myIsSaveLevelAllowed == true)
            {
                SaveLevel(null);
                ReloadLevel();
            }
            else
            {
                InfoWindow infoWindow = GameContext.windowManager.openWindowWithFog<InfoWindow>(GameSettings.InfoWindowPath(), WindowType.System, null);
                infoWindow.setHeadText("Уровень не может быть сохранен!");
                infoWindow.setInfoText("Необходимо перезагрузить уровень или заново зайти в редактор");
            }
        }

        /// <summary>
        /// Creates the overlay sprite only the first time it is shown, at 30% alpha and z -300
        /// under the level object. Later calls only toggle it, and hiding it before it exists does
        /// nothing.
        /// </summary>
        public void SetTechnicalUiVisible(bool visible)
        {
            if (visible == true && myTechnicalUISprite == null)
            {
                myTechnicalUISprite = (MeshAnimator)AnimatorRegistry.createFromResource(GameSettings.DebugTechnicalUISprite, false, false, false);
                myTechnicalUISprite.rendererHolder.setAlpha(0.3f);
                myTechnicalUISprite.rendererHolder.updateShader();
                myTechnicalUISprite.setSequence(0, SequenceSwitchType.Normal);
                LevelObject.getLevelObject().addChild(myTechnicalUISprite, default(Vector3), false);
                myTechnicalUISprite.transform.localPosition = new Vector3(0f, 0f, -300f);
            }
            if (myTechnicalUISprite != null && myTechnicalUISprite.isAlive())
            {
                myTechnicalUISprite.setActive(visible);
            }
        }

        /// <summary>
        /// Builds a tiled border named EditorBorder lazily, at z -300 under the level object.
        /// Hiding it when no border exists does nothing.
        /// </summary>
        public void SetBorderVisible(bool visible)
        {
            if (visible == false)
            {
                if (myBorder != null)
                {
                    myBorder.hide();
                    return;
                }
            }
            else
            {
                if (myBorder == null)
                {
                    myBorder = BaseObject.createObject<BorderTiled>(null, false);
                    myBorder.name = "EditorBorder";
                    LevelObject.getLevelObject().addChild(myBorder, new Vector3(0f, 0f, -300f), false);
                    myBorder.initialize(GameSettings.BorderResName, null, null);
                }
                myBorder.show();
            }
        }

        /// <summary>
        /// Registered as persistent, so clipboard contents survive level reloads.
        /// </summary>
        private static BaseObject GetClipboardHolder()
        {
            if (myClipboardHolder == null)
            {
                myClipboardHolder = BaseObject.createObject<BaseObject>(null, true);
                myClipboardHolder.name = "LevelEditorClipboardHolder";
                GameContext.addPersistentObject(myClipboardHolder);
            }
            return myClipboardHolder;
        }

        /// <summary>
        /// Copying clones the selection in place, which leaves the clones selected, and then moves
        /// those clones out of the level into the hidden holder. The originals stay in the level
        /// untouched. Clipboard entities from a previous copy that are still alive are destroyed
        /// first.
        /// </summary>
        private void CopySelectionToClipboard()
        {
            for (int i = 0; i < myClipboardEntities.size(); i++)
            {
                ForwardingEntity oldEntity = myClipboardEntities.get(i);
                if (oldEntity.isAlive())
                {
                    GameContext.entityEngine.destroyEntity(oldEntity);
                }
            }
            // Passing false skips the panel refresh and the snapshot, so copying adds no undo
            // step.
            CloneSelection(Vector2.zero, false, false);
            EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
            // Cleared only after the loop above, so the old entries could be destroyed first.
            myClipboardEntities.clear();
            List<ForwardingEntity> ugoList = SelectionManager.GetSelectedObjects();
            for (int i = 0; i < ugoList.Count; i++)
            {
                ForwardingEntity @object = ugoList[i];
                ObjectTransform component = @object.GetComponent<ObjectTransform>(ObjectTransform.index);
                if (component != null)
                {
                    myClipboardEntities.add(@object);
                    levelObject.removeEntity(@object);
                    component.GetBaseObject().setActive(false);
                    // Clones without an ObjectTransform are neither stored nor removed, so they
                    // stay in the level.
                    GetClipboardHolder().addChild(component.GetBaseObject(), component.GetPosition3D(), false);
                }
            }
            SelectionManager.DeselectAll(this, false);
        }

        /// <summary>
        /// Each paste clones the clipboard entities at zero offset into the current layer, not each
        /// source's layer. It activates and selects the clones, records one snapshot and schedules
        /// a graph rebuild. The clipboard itself is left intact.
        /// </summary>
        private void PasteClipboard()
        {
            SelectionManager.DeselectAll(this, false);
            EELevelObject lobj = (EELevelObject)LevelObject.getLevelObject();
            for (int i = 0; i < myClipboardEntities.size(); i++)
            {
                ForwardingEntity clone = SpotEditorUtils.CloneWithOffset(myClipboardEntities.get(i), default(Vector2));
                SetupEntityInteraction(clone);
                lobj.addEntity(LayerState.GetCurrentLayer(), clone);
                SelectionManager.SelectObject(clone, this, false, false);
                ObjectTransform component = clone.GetComponent<ObjectTransform>(ObjectTransform.index);
                if (component != null)
                {
                    component.GetBaseObject().setActive(true);
                }
            }
            RefreshSelection(false);
            SaveSnapshot(true);
            GameContext.jobProcessor.Schedule(0, () =>
            {
                lobj.buildGraph();
            }, "buildGraph", false, 0);
        }

        /// <summary>
        /// Handles editor keys in a fixed order. Only the dot-deletion, dot-insertion, copy and
        /// paste branches return early, so one key press can pass through several of the later
        /// branches. Does nothing while a text field has input.
        /// </summary>
        private void HandleKeyDown(KeyDownEvent event_)
        {
            if (GameContext.TEXT_INPUT_MODE)
            {
                return;
            }
            Entity selected = SelectionManager.GetSingleSelected();
            // A selected dot takes priority over entity deletion. Its spot, the dot itself and the
            // dot selection are removed, and the method returns before the entity Delete branch
            // below.
            if (event_.myKeyCode == KeyCode.Delete && selected != null && mySelectedDot != null)
            {
                RemoveSpotForDot(mySelectedDot);
                selected.GetComponent<DotComponent>(DotComponent.index).RemoveDot(mySelectedDot);
                ClearSelectedDot();
                levelEditorMainWindow.UpdateMainPanelState();
                SaveSnapshot(true);
                return;
            }
            if (event_.myKeyCode == KeyCode.Insert || (GameContext.windowManager.isAnyControlPressed() && event_.myKeyCode == KeyCode.I))
            {
                if (selected != null)
                {
                    DotComponent dotComponent = selected.GetComponent<DotComponent>(DotComponent.index);
                    if (dotComponent != null)
                    {
                        Dot dot = new Dot();
                        dot.myId = GameContext.nextId();
                        NameComponent nameComponent = selected.GetComponent<NameComponent>(NameComponent.index);
                        dot.myOwner = nameComponent.GameObjectType();
                        dotComponent.AddDot(dot);
                        CreateSpotForDot(selected, dot);
                        dot.myIsLocalDot = true;
                        DotComponent.SaveLocalDot(dot);
                        SelectDot(dot);
                        SaveSnapshot(true);
                        return;
                    }
                }
            }
            // Ctrl+C needs a selection. Ctrl+V needs none and pastes whatever the clipboard holds,
            // possibly nothing.
            if (SelectionManager.GetSelectedCount() > 0 && GameContext.windowManager.isAnyControlPressed() && event_.myKeyCode == KeyCode.C)
            {
                CopySelectionToClipboard();
                return;
            }
            if (GameContext.windowManager.isAnyControlPressed() && event_.myKeyCode == KeyCode.V)
            {
                PasteClipboard();
                return;
            }
            // Alt with minus or plus moves each selected entity one layer down or up, clamped to 0
            // and LayersNumber() - 1. It applies the target layer's frozen and visible flags and
            // saves a snapshot for each entity that moved.
            if (SelectionManager.GetSelectedCount() > 0 && GameContext.windowManager.isAnyAltPressed())
            {
                if (event_.myKeyCode == KeyCode.Minus || event_.myKeyCode == KeyCode.KeypadMinus)
                {
                    List<ForwardingEntity> entities = SelectionManager.GetSelectedObjects();
                    for (int i = 0; i < entities.Count; i++)
                    {
                        int num = entities[i].GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer();
                        if (num > 0)
                        {
                            ((EELevelObject)LevelObject.getLevelObject()).changeEntityLayer(num - 1, entities[i]);
                            LayerState.SetEntityCollider(entities[i], LayerState.IsFrozen(num - 1));
                            LayerState.SetEntityVisible(entities[i], LayerState.IsVisible(num - 1));
                            SaveSnapshot(true);
                        }
                    }
                }
                else if (event_.myKeyCode == KeyCode.Equals || event_.myKeyCode == KeyCode.KeypadPlus)
                {
                    List<ForwardingEntity> entities = SelectionManager.GetSelectedObjects();
                    for (int i = 0; i < entities.Count; i++)
                    {
                        int num2 = entities[i].GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer();
                        if (num2 < GameSettings.LayersNumber() - 1)
                        {
                            ((EELevelObject)LevelObject.getLevelObject()).changeEntityLayer(num2 + 1, entities[i]);
                            LayerState.SetEntityCollider(entities[i], LayerState.IsFrozen(num2 + 1));
                            LayerState.SetEntityVisible(entities[i], LayerState.IsVisible(num2 + 1));
                            SaveSnapshot(true);
                        }
                    }
                }
            }
            // Number keys map to layers by array index: pressing 4 moves the selection to layer 4
            // and makes that layer current.
            bool flag = false;
            for (int i = 0; i < layersKeyCodes.Length; i++)
            {
                if (layersKeyCodes[i] == event_.myKeyCode)
                {
                    flag = true;
                    LayerState.MoveSelectionToLayer(i);
                    LayerState.SetCurrentLayer(i, true);
                    break;
                }
            }
            if (flag)
            {
                SaveSnapshot(true);
            }
            // Every selected entity gets the key through ApplyKeyToEntity. Keys other than Home,
            // End and H leave it unchanged.
            List<ForwardingEntity> ugoList = SelectionManager.GetSelectedObjects();
            for (int j = ugoList.Count - 1; j >= 0; j--)
            {
                ForwardingEntity entity_ = ugoList[j];
                ApplyKeyToEntity(event_, entity_);
            }
            // For Delete, each selected entity is deselected, removed from the level, has its base
            // object destroyed, and is itself destroyed if still alive. DeselectObject gets true
            // only when exactly one entity is still selected. Afterwards a LayerChangedEvent is
            // fired for every layer.
            if (event_.myKeyCode == KeyCode.Delete)
            {
                EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
                for (int k = ugoList.Count - 1; k >= 0; k--)
                {
                    ForwardingEntity @object = ugoList[k];
                    SelectionManager.DeselectObject(@object, this, SelectionManager.GetSelectedCount() == 1);
                    levelObject.removeEntity(@object);
                    @object.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().destroy();
                    if (@object.isAlive())
                    {
                        GameContext.entityEngine.destroyEntity(@object);
                    }
                }
                SaveSnapshot(true);
                for (int l = 0; l < GameSettings.LayersNumber(); l++)
                {
                    GameContext.eventRouter.fireEvent<LayerChangedEvent>(new LayerChangedEvent(null, -1, l));
                }
            }
            // Home, End and Delete schedule a graph rebuild with a delay of 100; the other edits
            // in this method leave the graph as it is.
            if (event_.myKeyCode == KeyCode.Home || event_.myKeyCode == KeyCode.End || event_.myKeyCode == KeyCode.Delete)
            {
                GameContext.jobProcessor.Schedule(100, () =>
                {
                    ((EELevelObject)LevelObject.getLevelObject()).buildGraph();
                }, "BuildGraphJob", false, 0);
            }
        }

        /// <summary>
        /// Index equals layer number: Alpha0 is layer 0 and Alpha9 is layer 9.
        /// </summary>
        private static readonly KeyCode[] layersKeyCodes = new KeyCode[]
        {
            KeyCode.Alpha0,
            KeyCode.Alpha1,
            KeyCode.Alpha2,
            KeyCode.Alpha3,
            KeyCode.Alpha4,
            KeyCode.Alpha5,
            KeyCode.Alpha6,
            KeyCode.Alpha7,
            KeyCode.Alpha8,
            KeyCode.Alpha9
        };

        /// <summary>
        /// Number of the next snapshot folder. It is never reset, so ClearHistory keeps the
        /// numbering running and a new snapshot never reuses a folder number within a process.
        /// </summary>
        private static int _idGenerator = 0;

        /// <summary>
        /// Folder numbers of saved snapshots, oldest first; the last entry is the current state.
        /// </summary>
        private static readonly List<int> undoSnapshots = new List<int>();

        /// <summary>
        /// Folder numbers that were undone and can be redone; the last entry is redone next. Every
        /// new snapshot clears this list.
        /// </summary>
        private static readonly List<int> redoSnapshots = new List<int>();

        /// <summary>
        /// Home mirrors the entity's x position across 0, End mirrors its y, and H sets texture
        /// tiling to 150 by 180 and refreshes the shader. Each case saves its own snapshot, and the
        /// method returns false in every case.
        /// </summary>
        private bool ApplyKeyToEntity(KeyDownEvent event_, ForwardingEntity entity_)
        {
            switch (event_.myKeyCode)
            {
                case KeyCode.Home:
                {
                    ObjectTransform component = entity_.GetComponent<ObjectTransform>(ObjectTransform.index);
                    component.x = -component.x;
                    SaveSnapshot(true);
                    break;
                }
                case KeyCode.End:
                {
                    ObjectTransform component2 = entity_.GetComponent<ObjectTransform>(ObjectTransform.index);
                    component2.y = -component2.y;
                    SaveSnapshot(true);
                    break;
                }
                case KeyCode.H:
                {
                    ObjectTransform component3 = entity_.GetComponent<ObjectTransform>(ObjectTransform.index);
                    component3.GetBaseObject().rendererHolder.tiling(150f, 180f);
                    component3.GetBaseObject().rendererHolder.updateShader();
                    SaveSnapshot(true);
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the deltas to the entity's transform in level units. With isFlag set, both are
        /// multiplied by 10, so -0.01 becomes -0.1. The entity must have an ObjectTransform.
        /// </summary>
        private void MoveEntity(Entity entity_, bool isFlag, float delta_, float delta_2)
        {
            if (isFlag)
            {
                delta_ *= 10f;
                delta_2 *= 10f;
            }
            ObjectTransform component = entity_.GetComponent<ObjectTransform>(ObjectTransform.index);
            component.x += delta_;
            component.y += delta_2;
        }

        /// <summary>
        /// Ctrl+A and Ctrl+Z are handled here first, and then every key also goes through
        /// HandleKeyDown.
        /// </summary>
        public void OnKeyDown(KeyDownEvent event_)
        {
            switch (event_.myKeyCode)
            {
                case KeyCode.A:
                    // Ctrl+A clears the selection and then selects the entities of every layer,
                    // passing the Shift state as the third argument of SelectObjects.
                    if (SelectionManager.SuppressEvents == false && GameContext.windowManager.isAnyControlPressed())
                    {
                        bool isFlag = GameContext.windowManager.isAnyShiftPressed();
                        SelectionManager.DeselectAll(this, true);
                        EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject();
                        for (int i = 0; i < GameSettings.LayersNumber(); i++)
                        {
                            SelectionManager.SelectObjects(levelObject.getEntities(i), this, isFlag, true);
                        }
                    }
                    break;
                // Ctrl+Z undoes and Ctrl+Shift+Z redoes. Selection events are re-enabled and
                // everything is deselected before a snapshot is reloaded.
                case KeyCode.Z:
                    if (GameContext.windowManager.isAnyControlPressed())
                    {
                        SelectionManager.SuppressEvents = false;
                        SelectionManager.DeselectAll(this, true);
                        if (GameContext.windowManager.isAnyShiftPressed())
                        {
                            Redo();
                        }
                        else
                        {
                            Undo();
                        }
                    }
                    break;
            }
            HandleKeyDown(event_);
        }

        /// <summary>
        /// Converts a world point to level-local coordinates by subtracting the level position and
        /// dividing by the zoom. With the level at x 1 and scale 2, world x 5 becomes (5 - 1) / 2 =
        /// 2. The level scale is set to 1 while the entity is added, then restored to
        /// myEditorScale.
        /// </summary>
        private void PlaceEntityAt(ForwardingEntity entity, float x, float y)
        {
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject == null)
            {
                return;
            }
            Vector3 vector = LevelObject.getLevelObject().transform.position;
            LevelObject.getLevelObject().transform.localScale = Vector3.one;
            levelObject.addEntity(LayerState.GetCurrentLayer(), entity);
            ObjectTransform component = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            component.x = (x - vector.x) / myEditorScale;
            component.y = (y - vector.y) / myEditorScale;
            SetupEntityInteraction(entity);
            LevelObject.getLevelObject().transform.localScale = new Vector3(myEditorScale, myEditorScale, 1f);
        }

        /// <summary>
        /// Converts the mouse point from screen to world space before placing the entity.
        /// </summary>
        public ForwardingEntity CreateEntityAtMouse(Str str)
        {
            Vector3 mousePoint = WindowManager.getMousePoint();
            mousePoint = GameContext.getCamera().ScreenToWorldPoint(mousePoint);
            return CreateEntityAt(str, mousePoint);
        }

        public ForwardingEntity CreateEntityAt(Str str, Vector3 offset)
        {
            ForwardingEntity entity = CreateEntity(str, offset);
            PlaceEntityAt(entity, offset.x, offset.y);
            return entity;
        }

        /// <summary>
        /// A name found in the spot type list creates a spot entity. Any other name is treated as
        /// an animator resource: it gets a collider, calculated variables and red gizmos, and is
        /// marked as decor by the DefaultDecor setting (true when unset).
        /// </summary>
        private ForwardingEntity CreateEntity(Str spotOrCompositeType, Vector3 offset)
        {
            int num = EELevelObject.getSpotTypeNames().IndexOf(spotOrCompositeType);
            ForwardingEntity @object;
            if (num != -1)
            {
                @object = SpotManager.createEntityForSpot(num, offset.x, offset.y, -1, 0.24f);
            }
            else
            {
                @object = EELevelObject.createEntityForAnimator(spotOrCompositeType, null, null, SequenceSwitchType.Normal);
                ObjectTransform component = @object.GetComponent<ObjectTransform>(ObjectTransform.index);
                component.SetIsDecor(LevelEditorConfig.GetBool("DefaultDecor", true));
                BaseObject object2 = component.GetBaseObject();
                MeshAnimator meshAnimator = object2 as MeshAnimator;
                if (meshAnimator != null)
                {
                    meshAnimator.setSequence(meshAnimator.getDefaultSequence(), SequenceSwitchType.Normal);
                    meshAnimator.addCollider(null);
                    meshAnimator.setCalcVars(null);
                    meshAnimator.drawGizmos(Color.red);
                }
                else
                {
                    SplineAnimator splineAnimator = object2 as SplineAnimator;
                    if (splineAnimator != null)
                    {
                        splineAnimator.addCollider(null);
                        splineAnimator.setCalcVars(null);
                        splineAnimator.drawGizmos(Color.red);
                    }
                    else
                    {
                        SpineAnimator spineAnimator = object2 as SpineAnimator;
                        spineAnimator.addCollider(null);
                        spineAnimator.setCalcVars(null);
                        spineAnimator.drawGizmos(Color.red);
                    }
                }
            }
            return @object;
        }

        /// <summary>
        /// Needs at least two snapshots, because the last one is the current state. With undo [4,
        /// 5, 6], 6 moves to redo and folder 5 is loaded. The level number is read before the
        /// asynchronous load and written back afterwards, then EnterEditor reattaches the editor.
        /// The listener removes itself on its first call.
        /// </summary>
        private void Undo()
        {
            int num = undoSnapshots.Count - 1;
            if (num > 0)
            {
                redoSnapshots.Add(undoSnapshots[num]);
                undoSnapshots.RemoveAt(num);
                string path = GameContext.getDataFolderPath() + "/editor/tempLevel/" + undoSnapshots[num - 1].ToString();
                path += "/level.txt";
                SelectionManager.DeselectAll(this, false);
                // Mesh editor mode is cleared and editor mode set before loading, so the
                // EnterEditor call after the load takes its editing branch.
                GameContext.setMeshEditorMode(false);
                GameContext.setEditorMode(true);
                GameContext.levelManager.loadLevelAsync(Str.create(path), 0, false, true);
                IListenerHolder holder = null;
                int levelNum = LevelObject.getLevelObject().getLevelNum();
                holder = GameContext.eventRouter.registerListener<SceneLoadedEvent>(event_ =>
                {
                    holder.unlisten();
                    LevelObject.getLevelObject().setLevelNum(levelNum);
                    EnterEditor();
                });
            }
        }

        /// <summary>
        /// Moves the last redo entry back onto the undo list and loads that folder. With redo [6]
        /// and undo [4, 5], folder 6 is loaded and undo becomes [4, 5, 6].
        /// </summary>
        private void Redo()
        {
            if (redoSnapshots.Count > 0)
            {
                int last = redoSnapshots.Count - 1;
                int num = redoSnapshots[last];
                undoSnapshots.Add(num);
                redoSnapshots.RemoveAt(last);
                string path = GameContext.getDataFolderPath() + "/editor/tempLevel/" + num.ToString();
                path += "/level.txt";
                SelectionManager.DeselectAll(this, false);
                GameContext.setMeshEditorMode(false);
                GameContext.setEditorMode(true);
                GameContext.levelManager.loadLevelAsync(Str.create(path), 0, false, true);
                IListenerHolder holder = null;
                int levelNum = LevelObject.getLevelObject().getLevelNum();
                holder = GameContext.eventRouter.registerListener<SceneLoadedEvent>(event_ =>
                {
                    holder.unlisten();
                    LevelObject.getLevelObject().setLevelNum(levelNum);
                    EnterEditor();
                });
            }
        }

        /// <summary>
        /// LoadNextLevel and LoadPrevLevel call this before switching levels. The snapshot folders
        /// on disk are left in place.
        /// </summary>
        public static void ClearHistory()
        {
            undoSnapshots.Clear();
            redoSnapshots.Clear();
        }

        /// <summary>
        /// Serializes the whole level as JSON to tempLevel/&lt;n&gt;/level.txt under the data
        /// folder and appends n to the undo list. Every new snapshot empties the redo list, so an
        /// edit made after an undo drops the redo branch. If the level is not an EELevelObject,
        /// nothing is written, but the dirty flag and redo list still change.
        /// </summary>
        public void SaveSnapshot(bool dirty = true)
        {
            myIsDirty = dirty;
            redoSnapshots.Clear();
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject != null)
            {
                string path = GameContext.getDataFolderPath() + "/editor/tempLevel/" + _idGenerator.ToString();
                Directory.CreateDirectory(path);
                TextFile filerw = new TextFile(path + "/level.txt");
                JsonSerializer jsonSerializer = new JsonSerializer();
                levelObject.serialize(jsonSerializer);
                filerw.WriteAll(jsonSerializer.serialize());
                undoSnapshots.Add(_idGenerator);
                _idGenerator++;
            }
        }

        /// <summary>
        /// Attaches six callbacks through SpotEditorUtils: click selection, drag start, drag step,
        /// drag end, and showing and hiding the info popup. EnterEditor, CloneSelection,
        /// PasteClipboard and PlaceEntityAt call this for every entity they add, which is what
        /// makes entities respond in the editor.
        /// </summary>
        private void SetupEntityInteraction(ForwardingEntity entity_)
        {
            SpotEditorUtils.SetupSpotInteraction(entity_, () =>
            {
                levelEditorMainWindow.HideObjectInfoPopup();
                if (levelEditorMainWindow != null)
                {
                    // Shift-click adds an unselected entity to the selection; Shift-click on a
                    // selected entity clears the whole selection.
                    if (GameContext.windowManager.isAnyShiftPressed())
                    {
                        if (!SelectionManager.IsSelected(entity_))
                        {
                            SelectionManager.SelectObject(entity_, this, false, true);
                        }
                        else
                        {
                            SelectionManager.DeselectAll(this, true);
                        }
                    }
                    else if (SelectionManager.CanSelect(entity_))
                    {
                        // A plain click replaces the selection. With AutoSelectLayer on (the
                        // default), it also makes the entity's layer current.
                        SelectionManager.DeselectAll(this, false);
                        SelectionManager.SelectObject(entity_, this, false, true);
                        if (LevelEditorConfig.GetBool("AutoSelectLayer", true))
                        {
                            LayerState.SetCurrentLayer(entity_.GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer(), true);
                        }
                    }
                    levelEditorMainWindow.SetAdditionalWindowType(AdditionalWindowType.PROPERTIES);
                    levelEditorMainWindow.UpdateMainPanelState();
                }
            }, () =>
            {
                levelEditorMainWindow.HideObjectInfoPopup();
                if (!SelectionManager.IsSelected(entity_))
                {
                    if (GameContext.windowManager.isAnyShiftPressed())
                    {
                        SelectionManager.SelectObject(entity_, this, false, true);
                    }
                    else
                    {
                        SelectEntityAndShowProperties(entity_);
                    }
                    levelEditorMainWindow.SetAdditionalWindowType(AdditionalWindowType.PROPERTIES);
                    levelEditorMainWindow.UpdateMainPanelState();
                }
                // At drag start, an unselected entity is selected first. Holding left Alt clones
                // the selection once, and because CloneSelection leaves the clones selected, the
                // drag moves the clones.
                myDrapDropInProcess = true;
                if (GameContext.windowManager.isKeyPressed(KeyCode.LeftAlt) && !myCloneDone)
                {
                    CloneSelection(default(Vector2), true, true);
                    myLastDelta = Vector3.zero;
                    myCloneDone = true;
                }
            }, delta_ =>
            {
                levelEditorMainWindow.HideObjectInfoPopup();
                // After an Alt-clone, the previous delta is subtracted from each incoming one:
                // deltas of 0.3 then 0.5 apply 0.3 then 0.2.
                if (myCloneDone)
                {
                    Vector3 totalDelta = delta_;
                    delta_ -= myLastDelta;
                    myLastDelta = totalDelta;
                }
                List<ForwardingEntity> ugoList = SelectionManager.GetSelectedObjects();
                for (int i = 0; i < ugoList.Count; i++)
                {
                    ObjectTransform component = ugoList[i].GetComponent<ObjectTransform>(ObjectTransform.index);
                    // Screen-space deltas are divided by the zoom: at scale 0.5, a delta of 1
                    // moves the entity 2 level units.
                    component.x += delta_.x / myEditorScale;
                    component.y += delta_.y / myEditorScale;
                    levelEditorMainWindow.updateTransformProperty();
                }
                SpotManager.showNearestSpotForSelectedEntity();
            }, () =>
            {
                // At drag end, the graph is rebuilt immediately, Alt-cloning is re-armed, and one
                // snapshot is saved for the whole drag.
                myDrapDropInProcess = false;
                levelEditorMainWindow.HideObjectInfoPopup();
                EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
                if (levelObject != null)
                {
                    levelObject.buildGraph();
                }
                myCloneDone = false;
                SaveSnapshot(true);
            }, () =>
            {
                // The info popup appears only when Ctrl, Shift and Alt are all released.
                if (GameContext.isEditorMode() && GameContext.windowManager.isAnyControlPressed() == false && GameContext.windowManager.isAnyShiftPressed() == false && GameContext.windowManager.isAnyAltPressed() == false)
                {
                    levelEditorMainWindow.ShowObjectInfo(entity_);
                }
            }, () =>
            {
                levelEditorMainWindow.HideObjectInfoPopup();
            });
        }

        /// <summary>
        /// Replaces the selection with clones shifted by offset, each added to its source's layer
        /// and given editor interaction. updateProperties refreshes the panels and undo saves a
        /// snapshot. If the level is not an EELevelObject, the selection is still cleared but
        /// nothing is cloned.
        /// </summary>
        private void CloneSelection(Vector2 offset = default(Vector2), bool updateProperties = true, bool undo = true)
        {
            List<ForwardingEntity> ugoList = SelectionManager.GetSelectedObjects();
            SelectionManager.DeselectAll(this, false);
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject != null)
            {
                for (int i = 0; i < ugoList.Count; i++)
                {
                    ObjectTransform component = ugoList[i].GetComponent<ObjectTransform>(ObjectTransform.index);
                    ForwardingEntity clone = SpotEditorUtils.CloneWithOffset(ugoList[i], offset);
                    SetupEntityInteraction(clone);
                    levelObject.addEntity(component.GetLayer(), clone);
                    SelectionManager.SelectObject(clone, this, false, false);
                }
                if (updateProperties)
                {
                    RefreshSelection(false);
                }
                if (undo)
                {
                    SaveSnapshot(true);
                }
            }
        }

        /// <summary>
        /// Makes this entity the only selection and opens the properties window.
        /// </summary>
        public void SelectEntityAndShowProperties(ForwardingEntity entity_)
        {
            SelectionManager.DeselectAll(this, false);
            SelectionManager.SelectObject(entity_, this, false, true);
            levelEditorMainWindow.SetAdditionalWindowType(AdditionalWindowType.PROPERTIES);
            levelEditorMainWindow.UpdateMainPanelState();
        }

        /// <summary>
        /// Updates the panels for the selection size. One entity also highlights its nearest spot,
        /// several entities only update the main panel, and none resets spot types and the main
        /// panel and windows. Skipped while SuppressEvents is set. Called from the
        /// SelectionChangedEvent listener and after bulk selection changes.
        /// </summary>
        private static void RefreshSelection(bool showProperties)
        {
            if (SelectionManager.SuppressEvents)
            {
                return;
            }
            int num = SelectionManager.GetSelectedCount();
            if (num == 1)
            {
                SpotManager.showNearestSpotForSelectedEntity();
                levelEditorMainWindow.UpdateMainPanelState();
            }
            else if (num > 1)
            {
                levelEditorMainWindow.UpdateMainPanelState();
            }
            else
            {
                SpotManager.setOwnTypeToSpots();
                if (levelEditorMainWindow != null)
                {
                    levelEditorMainWindow.ResetMainPanelAndWindows();
                }
            }
            if (showProperties)
            {
                levelEditorMainWindow.SetAdditionalWindowType(AdditionalWindowType.PROPERTIES);
                levelEditorMainWindow.UpdateMainPanelState();
            }
        }

        /// <summary>
        /// Handles both entering and leaving. In editor mode it shows the main window, attaches
        /// interaction to every entity on every layer and schedules a graph rebuild. Otherwise it
        /// closes the editor, restores the cursor, script execution and a black background, and
        /// destroys this hook. ResetEditor reaches the leaving branch by clearing editor mode
        /// first.
        /// </summary>
        public void EnterEditor()
        {
            SelectionManager.ClearSelection();
            ClearSelectedDot();
            myIsSaveLevelAllowed = true;
            if (GameContext.isEditorMode())
            {
                myEditorScale = 1f;
                // Level scripts are paused while editing; the leaving branch allows them again.
                ManuscriptEngine.allowExecution(false);
                // The main window is created once and reused by later editor instances.
                if (levelEditorMainWindow == null)
                {
                    levelEditorMainWindow = GameContext.windowManager.createWindow<LevelEditorWindow2>(WindowType.HUD);
                    GameContext.addPersistentObject(levelEditorMainWindow);
                    levelEditorMainWindow.explicitOnCreated();
                }
                levelEditorMainWindow.showNow();
                levelEditorMainWindow.RefreshPanels();
                // Both components are fetched with getOrCreate, so repeated entries reuse the ones
                // already on the window.
                myRubberBand = ComponentUtils.getOrCreateComponent<RubberBand>(levelEditorMainWindow);
                ComponentUtils.getOrCreateComponent<WorkScreen4x3>(levelEditorMainWindow);
                EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
                if (levelObject != null)
                {
                    for (int i = 0; i < GameSettings.LayersNumber(); i++)
                    {
                        IIndexedCollection<ForwardingEntity> entities = levelObject.getEntities(i);
                        for (int j = entities.size() - 1; j >= 0; j--)
                        {
                            ForwardingEntity entity_ = entities.get(j);
                            SetupEntityInteraction(entity_);
                        }
                    }
                    GameContext.jobProcessor.Schedule(0, () =>
                    {
                        levelObject.buildGraph();
                    }, "buildGraph", false, 0);
                }
                GameContext.cursorManager.setSystemCursor();
                GameTime.SetPausedByLevelLogic(false);
                // The editor uses a fixed background colour; the leaving branch sets it back to
                // black.
                GameContext.getCamera().backgroundColor = StringUtils.fromHex("314D79");
                return;
            }
            DebugTools.CloseLevelEditor();
            levelEditorMainWindow.HideAllWindows();
            GameContext.cursorManager.refresh();
            ManuscriptEngine.allowExecution(true);
            GameContext.getCamera().backgroundColor = Color.black;
            destroy();
        }

        /// <summary>
        /// The one-shot listener is registered before the load starts, removes itself on its first
        /// SceneLoadedEvent, and then calls EnterEditor. The level path pads the number to three
        /// digits, so level 7 becomes level007; it is pushed as a state and loaded through
        /// getPreviousStatePath.
        /// </summary>
        public void ReloadLevel()
        {
            IListenerHolder holder = null;
            holder = GameContext.eventRouter.registerListener<SceneLoadedEvent>(event_ =>
            {
                holder.unlisten();
                EnterEditor();
            });
            SelectionManager.DeselectAll(this, false);
            GameContext.setMeshEditorMode(false);
            // Same mode setup as Undo, so EnterEditor runs its editing branch after the load.
            GameContext.setEditorMode(true);
            GameContext.levelManager.addState(Str.create("Data/Levels/level" + LevelObject.getLevelObject().getLevelNum().ToString("D3")));
            GameContext.levelManager.loadLevelAsync(GameContext.levelManager.getPreviousStatePath(), 0, false, false);
        }

        /// <summary>
        /// Loads the temp level and re-enters the editor when loading finishes. Does nothing if no
        /// level is loaded.
        /// </summary>
        public void LoadTempLevel()
        {
            SelectionManager.DeselectAll(this, false);
            GameContext.setMeshEditorMode(false);
            if (LevelObject.getLevelObject() != null)
            {
                GameContext.setEditorMode(true);
                GameContext.levelManager.loadLevelAsync(Str.create("Data/Levels/tempLevel"), 0, true, false);
                IListenerHolder holder = null;
                holder = GameContext.eventRouter.registerListener<SceneLoadedEvent>(event_ =>
                {
                    holder.unlisten();
                    EnterEditor();
                });
            }
        }

        /// <summary>
        /// Clears the dirty flag before any check, so a refused save still leaves the level marked
        /// clean. Writes the level to its numbered resources file, records its state path, then
        /// runs the callback. Any exception is registered and shown in an info window, and the
        /// callback is then skipped.
        /// </summary>
        public void SaveLevel(ActionCallback callback = null)
        {
            myIsDirty = false;
            EELevelObject @object = LevelObject.getLevelObject() as EELevelObject;
            if (@object == null || myIsSaveLevelAllowed == false)
            {
                return;
            }
            try
            {
                // D3 pads the level number to three digits, so level 12 is saved as level012.txt.
                Str path = Str.create("Assets/Resources/Common/Data/Levels/level" + @object.getLevelNum().ToString("D3") + ".txt");
                @object.save(path.String);
                GameContext.levelManager.addState(Str.create("Data/Levels/level" + @object.getLevelNum().ToString("D3")));
                if (callback != null)
                {
                    callback();
                }
            }
            catch (Exception ex)
            {
                GameContext.errorManager.registerException(ex, "");
                InfoWindow infoWindow = GameContext.windowManager.openWindowWithFog<InfoWindow>(GameSettings.InfoWindowPath(), WindowType.System, null);
                infoWindow.setHeadText("Ошибка при сохранении уровня!");
                infoWindow.setInfoText(ex.Message);
            }
        }

        /// <summary>
        /// Overwrites one fixed temp file; DeleteTempLevel removes the same path.
        /// </summary>
        public void SaveTempLevel()
        {
            EELevelObject @object = LevelObject.getLevelObject() as EELevelObject;
            if (@object == null)
            {
                return;
            }
            @object.save("Assets/Resources/Common/Data/Levels/tempLevel.txt");
        }

        /// <summary>
        /// Does nothing if no EELevelObject is loaded or the file does not exist.
        /// </summary>
        public void DeleteTempLevel()
        {
            EELevelObject @object = LevelObject.getLevelObject() as EELevelObject;
            if (@object == null)
            {
                return;
            }
            string text = "Assets/Resources/Common/Data/Levels/tempLevel.txt";
            if (File.Exists(text))
            {
                File.Delete(text);
            }
        }

        public void ClearSelectedDot()
        {
            mySelectedDot = null;
        }

        /// <summary>
        /// Clears editor mode and then calls EnterEditor, which therefore takes its leaving branch
        /// and destroys this editor.
        /// </summary>
        public void ResetEditor()
        {
            SelectionManager.SuppressEvents = false;
            SelectionManager.DeselectAll(this, false);
            GameContext.setEditorMode(false);
            EnterEditor();
        }

        /// <summary>
        /// Destroys and removes only the first spot named with the dot's id; does nothing if none
        /// matches.
        /// </summary>
        public void RemoveSpotForDot(Dot dot)
        {
            string key = dot.myId.ToString();
            for (int i = 0; i < mySpotsForDots.size(); i++)
            {
                if (mySpotsForDots.get(i).name == key)
                {
                    mySpotsForDots.removeAt(i).destroy();
                    return;
                }
            }
        }

        /// <summary>
        /// Returns null when the dot has no spot. That happens when CreateSpotForDot skipped the
        /// dot because it is hidden or dots display is off.
        /// </summary>
        public Spot FindSpotForDot(Dot dot)
        {
            string key = dot.myId.ToString();
            for (int i = 0; i < mySpotsForDots.size(); i++)
            {
                if (mySpotsForDots.get(i).name == key)
                {
                    return mySpotsForDots.get(i);
                }
            }
            return null;
        }

        /// <summary>
        /// A non-empty DotColor_ entry for the dot's data overrides the frame. A missing or empty
        /// entry falls back to GetSpotFrameForDot.
        /// </summary>
        public void updateSpotForDotColor(Dot dot)
        {
            Spot spot = FindSpotForDot(dot);
            if (spot != null)
            {
                string value = LevelEditorConfig.GetString("DotColor_" + dot.myData.String, "");
                if (string.IsNullOrEmpty(value) == true)
                {
                    spot.setFrame(GetSpotFrameForDot(dot));
                    return;
                }
                spot.setCustomColor(value);
            }
        }

        /// <summary>
        /// Returns frame 4 for a modified dot, 0 for one with a global dot, and 3 otherwise. The
        /// modified check wins when both hold.
        /// </summary>
        public int GetSpotFrameForDot(Dot dot)
        {
            if (DotComponent.IsDotModified(dot) == true)
            {
                return 4;
            }
            if (DotComponent.HasGlobalDot(dot) == true)
            {
                return 0;
            }
            return 3;
        }

        /// <summary>
        /// Copies the dot's stored position into its spot's local position; does nothing if the dot
        /// has no spot.
        /// </summary>
        public void UpdateSpotPosition(Entity entity, Dot dot)
        {
            Spot spot = FindSpotForDot(dot);
            if (spot != null)
            {
                float x = dot.myPosition.x;
                float y = dot.myPosition.y;
                spot.transform.localPosition = new Vector3(x, y, dot.myPosition.z);
            }
        }

        /// <summary>
        /// Builds a spot only for dots visible in the editor, and only while ShowDotsCheckbox is
        /// on. It then attaches a preview chosen by the dot's data: selector sprite, worker,
        /// indicator, produced item, owner character or created object. spawn_character falls back
        /// to the created-object preview when no owner is shown, and any other data also tries the
        /// created-object preview.
        /// </summary>
        public void CreateSpotForDot(Entity entity_, Dot dot)
        {
            if (dot.myIsVisibleInEditor == false)
            {
                return;
            }
            if (LevelEditorConfig.GetBool("ShowDotsCheckbox", false) == false)
            {
                return;
            }
            Spot spot = BaseObject.createObject<Spot>(null, true);
            SetupSpot(entity_, dot, spot);
            // Registered before the preview dispatch, so the spot can be found even when no
            // preview gets attached.
            mySpotsForDots.add(spot);
            if (dot.myData == SystemStrings.str_smallSelector || dot.myData == SystemStrings.str_bigSelector)
            {
                CreateSelectorSpot(entity_, dot, spot);
                return;
            }
            if (dot.myData == SystemStrings.str_interaction)
            {
                AddWorkerSpawn(entity_, spot, dot);
                return;
            }
            if (dot.myData == SystemStrings.str_indicator)
            {
                AddIndicatorSpawn(spot);
                return;
            }
            if (dot.myData == SystemStrings.str_spawn_item)
            {
                AddItemProductionSpawn(entity_, spot);
                return;
            }
            if (dot.myData == SystemStrings.str_spawn_character)
            {
                if (TryAddOwnerSpawn(entity_, spot) == false)
                {
                    AddCreateObjectSpawn(entity_, spot, dot);
                    return;
                }
            }
            else
            {
                AddCreateObjectSpawn(entity_, spot, dot);
            }
        }

        /// <summary>
        /// Requires ShowSelectorsCheckbox as well as ShowDotsCheckbox. The sprite's scale is the
        /// absolute product of the label's selector scale and the entity's scale, so 1.5 and -2
        /// give 3. Small selectors are further multiplied by the small-selector factors from
        /// GameSettings. The sprite's z is the entity's z plus 0.001.
        /// </summary>
        private static void CreateSelectorSpot(Entity entity, Dot dot, Spot spot)
        {
            if (LevelEditorConfig.GetBool("ShowSelectorsCheckbox", false) == false)
            {
                return;
            }
            // Small selector dots use the small selector animation; big ones use the regular
            // selector animation.
            MeshAnimator ma = (MeshAnimator)AnimatorRegistry.createFromResource(dot.myData == SystemStrings.str_smallSelector ? SystemStrings.str_selectorSmallMAName : SystemStrings.str_selectorMAName, false, false, false);
            ma.setSequence(ma.getDefaultSequence(), SequenceSwitchType.Normal);
            spot.addChild(ma, default(Vector3), false);
            ObjectTransform component = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            ComponentUtils.setZPosition(ma.transform, component.GetBaseObject().transform.position.z + 0.001f);
            ma.removeCollider();
            LabelComponent labelComponent = entity.GetComponent<LabelComponent>(LabelComponent.index);
            bool isSmall = dot.myData == SystemStrings.str_smallSelector;
            float selectorScaleX = Mathf.Abs(labelComponent.GetSelectorScaleX() * component.GetScaleX());
            float selectorScaleY = Mathf.Abs(labelComponent.GetSelectorScaleY() * component.GetScaleY());

            Vector3 scaleSpot(float scaleX, float scaleY)
            {
                return new Vector3(scaleX, scaleY, 1f);
            }

            if (isSmall == true)
            {
                ma.transform.localScale = scaleSpot(selectorScaleX * GameSettings.SmallSelectorScaleX(), selectorScaleY * GameSettings.SmallSelectorScaleY());
            }
            else
            {
                ma.transform.localScale = scaleSpot(selectorScaleX, selectorScaleY);
            }
            // Recomputes the scale whenever the label's selector scale changes. Plain assignment
            // replaces any delegate set earlier on the same label.
            labelComponent.onSelectorScaleChangedDelegate = () =>
            {
                selectorScaleX = Mathf.Abs(labelComponent.GetSelectorScaleX() * component.GetScaleX());
                selectorScaleY = Mathf.Abs(labelComponent.GetSelectorScaleY() * component.GetScaleY());
                if (ma != null)
                {
                    if (isSmall == true)
                    {
                        ma.transform.localScale = scaleSpot(selectorScaleX * GameSettings.SmallSelectorScaleX(), selectorScaleY * GameSettings.SmallSelectorScaleY());
                        return;
                    }
                    ma.transform.localScale = scaleSpot(selectorScaleX, selectorScaleY);
                }
            };
        }

        /// <summary>
        /// Sets the spot to 85% alpha, names it with the dot id, and parents it to the entity at
        /// the dot's local x and y with z then set to 0. It also makes the spot draggable and
        /// clickable. During a drag the spot follows the pointer in world space unless the dot is
        /// locked, and hover on the entity is disabled. The drop callback writes the position back
        /// into the dot.
        /// </summary>
        private void SetupSpot(Entity entity, Dot dot, Spot spot)
        {
            float x = dot.myPosition.x;
            float y = dot.myPosition.y;
            Color color = spot.rendererHolder.getColor();
            color.a = 0.85f;
            spot.rendererHolder.setColor(color);
            spot.setup(0.1f, true);
            spot.rendererHolder.updateShader();
            string value = LevelEditorConfig.GetString("DotColor_" + dot.myData.String, "");
            if (string.IsNullOrEmpty(value) == true)
            {
                spot.setFrame(GetSpotFrameForDot(dot));
            }
            else
            {
                spot.setCustomColor(value);
            }
            spot.name = dot.myId.ToString();
            SpotEditorUtils.AddSpotChild(entity, spot);
            spot.transform.localPosition = new Vector3(x, y, dot.myPosition.z);
            ComponentUtils.setZPosition(spot.transform, 0f);
            spot.addCollider();
            spot.enableDD(true);
            spot.setDDListeners(null, delta =>
            {
                if (!IsLockMovingInEditor(dot))
                {
                    Vector3 localPosition = spot.transform.position + delta;
                    spot.transform.position = localPosition;
                }
                SpotEditorUtils.SetHoverEnabled(entity, false);
                SpotManager.showNearestSpot(spot.transform.position);
            }, CreateDotDragCallback(entity, dot, spot));
            spot.myClickDelegate = () =>
            {
                SelectDot(dot);
            };
        }

        public ActionList<Spot> GetSpotsForDots()
        {
            return mySpotsForDots;
        }

        /// <summary>
        /// Shows the default indicator on the spot, raised by the negated bottom of its frame
        /// bounds rounded to two digits, so its base sits at the spot. A bottom at -0.734 gives
        /// 0.73. Its z is the grid layer's z minus 100, and the indicator entity is destroyed
        /// together with the spot.
        /// </summary>
        private void AddIndicatorSpawn(Spot spotParent)
        {
            ForwardingEntity indicator = EELevelObject.createEntityForAnimator(SystemStrings.str_indicatorDefaultName, null, null, SequenceSwitchType.Normal);
            ObjectTransform component = indicator.GetComponent<ObjectTransform>(ObjectTransform.index);
            MeshAnimator meshAnimator = (MeshAnimator)component.GetBaseObject();
            meshAnimator.setSequence(meshAnimator.getDefaultSequence(), SequenceSwitchType.Normal);
            spotParent.addChild(meshAnimator, default(Vector3), false);
            component.SetPosition(0f, NIMathUtils.roundXdigits(-meshAnimator.calculateFrameAABB().min.y, 2), LevelObject.getLevelObject().GridgroundLayer.transform.position.z - 100f);
            meshAnimator.removeCollider();
            spotParent.addDestroyHandler(() =>
            {
                if (indicator.isAlive())
                {
                    GameContext.entityEngine.destroyEntity(indicator);
                }
            }, null);
        }

        /// <summary>
        /// Looks up the descriptor by a key made of the animator name, '#', and the current
        /// sequence name, with every '0' replaced by '1'. It then previews the item named by the
        /// production feature. Nothing is added if the descriptor or the feature is missing.
        /// </summary>
        public void AddItemProductionSpawn(Entity entityForSpawnCheck, Spot spotParent)
        {
            MeshAnimationComponent @object = entityForSpawnCheck.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            string objectKey = (@object.Animator().getName().String + "#" + @object.Animator().getCurrentSequenceName(false)?.ToString()).Replace('0', '1');
            GameObjectDescriptor cachedGameObjectDescriptor = GameContext.gameObjectDescriptorManager.getGameObjectDescriptor(Str.create(objectKey));
            if (cachedGameObjectDescriptor != null)
            {
                ProductionFeature productionFeature = cachedGameObjectDescriptor.getFeature(SystemStrings.str_productionFeature) as ProductionFeature;
                if (productionFeature != null)
                {
                    Str itemProductionItemName = productionFeature.getItemProductionItemName();
                    AddEntitySpawn(itemProductionItemName, spotParent);
                }
            }
        }

        /// <summary>
        /// Uses the same descriptor lookup. It previews the production owner and returns true only
        /// when an owner name is set, so the caller can fall back to the created-object preview.
        /// </summary>
        public bool TryAddOwnerSpawn(Entity entityForSpawnCheck, Spot spotParent)
        {
            MeshAnimationComponent @object = entityForSpawnCheck.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            string objectKey = (@object.Animator().getName().String + "#" + @object.Animator().getCurrentSequenceName(false)?.ToString()).Replace('0', '1');
            GameObjectDescriptor cachedGameObjectDescriptor = GameContext.gameObjectDescriptorManager.getGameObjectDescriptor(Str.create(objectKey));
            if (cachedGameObjectDescriptor != null)
            {
                ProductionFeature productionFeature = cachedGameObjectDescriptor.getFeature(SystemStrings.str_productionFeature) as ProductionFeature;
                if (productionFeature != null)
                {
                    Str ownerName = productionFeature.getOwnerName();
                    if (!Str.isNullOrEmpty(ownerName))
                    {
                        AddEntitySpawn(ownerName, spotParent);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The new entity's animator is parented with a z offset of 0.0001 and is destroyed
        /// together with the spot.
        /// </summary>
        private void AddEntitySpawn(Str ownerName, Spot spotParent)
        {
            ForwardingEntity newEntity = GameContext.gameObjectDescriptorManager.createAndBindEntity(ownerName, false);
            MeshAnimator meshAnimator = newEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
            spotParent.addChild(meshAnimator, new Vector3(0f, 0f, 0.0001f), false);
            meshAnimator.removeCollider();
            spotParent.addDestroyHandler(() =>
            {
                GameContext.entityEngine.destroyEntity(newEntity);
            }, null);
        }

        /// <summary>
        /// Finds an actor work feature directly on the descriptor or, failing that, the first one
        /// among the features menu's valid features. The worker faces from the dot's world position
        /// toward the named target dot, or toward the entity's bounds position when none is named.
        /// Its depth uses the nearest spot node's layer, or the entity's layer if there is none.
        /// </summary>
        private void AddWorkerSpawn(Entity entityForSpawnCheck, Spot spotParent, Dot dot)
        {
            GameObjectDescriptor gameObjectDescriptorByKey = EntityUtils.getGameObjectDescriptorByKey(entityForSpawnCheck);
            if (gameObjectDescriptorByKey != null)
            {
                ActorWorkFeature actorWorkFeature = gameObjectDescriptorByKey.getFeature(SystemStrings.str_actorWork) as ActorWorkFeature;
                if (actorWorkFeature == null)
                {
                    FeaturesMenuFeature featuresMenuFeature = gameObjectDescriptorByKey.getFeature(SystemStrings.str_featuresMenu) as FeaturesMenuFeature;
                    if (featuresMenuFeature == null)
                    {
                        return;
                    }
                    List<FeatureBase> validFeatures = featuresMenuFeature.getValidFeatures();
                    for (int i = 0; i < validFeatures.Count; i++)
                    {
                        if (validFeatures[i] is ActorWorkFeature)
                        {
                            actorWorkFeature = (ActorWorkFeature)validFeatures[i];
                            break;
                        }
                    }
                }
                if (actorWorkFeature == null)
                {
                    return;
                }
                List<Str> actorRoles = actorWorkFeature.getActorRoles();
                if (actorRoles.Count == 0)
                {
                    return;
                }
                // Only the first actor role, with actor data index 0, is previewed.
                ActorData actorData = actorWorkFeature.getActorData(actorRoles[0], 0);
                ForwardingEntity worker = GameContext.gameObjectDescriptorManager.createAndBindEntity(actorRoles[0], false);
                ObjectTransform component = worker.GetComponent<ObjectTransform>(ObjectTransform.index);
                MeshAnimator meshAnimator = (MeshAnimator)component.GetBaseObject();
                meshAnimator.setSequence(actorData.myActorSequence, SequenceSwitchType.Normal);
                spotParent.addChild(meshAnimator, default(Vector3), false);
                Vector2 target;
                if (Str.isNullOrEmpty(actorData.myRotateActorToTargetDot))
                {
                    target = EntityUtils.getPositionByBounds(entityForSpawnCheck);
                }
                else
                {
                    target = (Vector2)DotComponent.GetDotPosition(entityForSpawnCheck, actorData.myRotateActorToTargetDot);
                }
                Vector2 vector = (Vector2)DotComponent.ComputeDotWorldPosition(entityForSpawnCheck, dot, null, false);
                // The orientation is target minus dot position: a target at (3, 1) and a dot at
                // (1, 1) face along (2, 0).
                Vector2 orientation = new Vector2(target.x - vector.x, target.y - vector.y);
                EntityUtils.setOrientation(worker, orientation);
                SpotNode nearestSpot = SpotManager.findNearestSpot(DotComponent.ComputeDotWorldPosition(entityForSpawnCheck, dot, null, false));
                int layer;
                if (nearestSpot != null)
                {
                    layer = nearestSpot.myEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer();
                }
                else
                {
                    layer = entityForSpawnCheck.GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer();
                }
                // The worker's z is the grid layer's z plus ComputeDepth of the chosen layer at
                // the dot's world y.
                float z = LevelObject.getLevelObject().GridgroundLayer.transform.position.z + ObjectTransform.ComputeDepth(layer, vector.y);
                component.SetPosition(0f, 0f, z);
                meshAnimator.removeCollider();
                spotParent.addDestroyHandler(() =>
                {
                    if (worker.isAlive())
                    {
                        GameContext.entityEngine.destroyEntity(worker);
                    }
                }, null);
            }
        }

        /// <summary>
        /// Adds a preview for each create-object action, on any feature, whose dot matches this
        /// dot's data, so several matches give several previews. With copyFlip, the preview's scale
        /// is negated on each axis where the parent's scale is negative.
        /// </summary>
        public void AddCreateObjectSpawn(Entity entityForSpawnCheck, Spot spotParent, Dot dot)
        {
            GameObjectDescriptor gameObjectDescriptorByKey = EntityUtils.getGameObjectDescriptorByKey(entityForSpawnCheck);
            if (gameObjectDescriptorByKey == null)
            {
                return;
            }
            List<FeatureBase> allFeatures = gameObjectDescriptorByKey.getAllFeatures();
            for (int i = 0; i < allFeatures.Count; i++)
            {
                List<ActionBase> actionsByType = allFeatures[i].getActionsByType(SystemStrings.str_createObject);
                for (int j = 0; j < actionsByType.Count; j++)
                {
                    CreateObjectAction createObjectAction = (CreateObjectAction)actionsByType[j];
                    if (createObjectAction.getDot() == dot.myData)
                    {
                        Entity newEntity = createObjectAction.createNewEntity(false);
                        ObjectTransform component = entityForSpawnCheck.GetComponent<ObjectTransform>(ObjectTransform.index);
                        ObjectTransform component2 = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
                        if (createObjectAction.getCopyFlip() == true)
                        {
                            if (component.GetScaleX() < 0f)
                            {
                                component2.SetScaleX(-component2.GetScaleX());
                            }
                            if (component.GetScaleY() < 0f)
                            {
                                component2.SetScaleY(-component2.GetScaleY());
                            }
                        }
                        MeshAnimator meshAnimator = (MeshAnimator)component2.GetBaseObject();
                        spotParent.addChild(meshAnimator, default(Vector3), false);
                        // dot.myAngle is in degrees; multiplying by 0.017453292 (pi / 180)
                        // converts it to radians before the camera index is chosen.
                        meshAnimator.setCameraIndex(OrientationComponent.ToIndex(dot.myAngle * 0.017453292f, meshAnimator.getCamerasCount()));
                        float num = dot.myPosition.y / 1000f;
                        // Depth is the grid z plus the parent's z, minus 5 per whole unit of the
                        // dot's z, plus y / 1000. A dot at y 250 and z 2 gives grid + parent z -
                        // 10 + 0.25.
                        float z = LevelObject.getLevelObject().GridgroundLayer.transform.position.z + component.z - 5 * (int)dot.myPosition.z + num;
                        component2.SetPosition(0f, 0f, z);
                        meshAnimator.removeCollider();
                        spotParent.addDestroyHandler(() =>
                        {
                            if (newEntity.isAlive())
                            {
                                GameContext.entityEngine.destroyEntity(newEntity);
                            }
                        }, null);
                    }
                }
            }
        }

        /// <summary>
        /// Ignored during an entity drag. Activates only this dot's spot, hides every other spot,
        /// and fires DotSelectedEvent, which the constructor's listener turns into the stored
        /// selected dot and the properties window.
        /// </summary>
        public void SelectDot(Dot dot)
        {
            if (myDrapDropInProcess)
            {
                return;
            }
            string key = dot.myId.ToString();
            for (int i = 0; i < mySpotsForDots.size(); i++)
            {
                if (mySpotsForDots.get(i).name == key)
                {
                    mySpotsForDots.get(i).setActive(true);
                }
                else
                {
                    mySpotsForDots.get(i).setActive(false);
                }
            }
            GameContext.eventRouter.fireEvent<DotSelectedEvent>(new DotSelectedEvent(dot));
        }

        public static void SetLockMovingInEditor(Dot dot, bool flag)
        {
            dot.myIsLockMovingInEditor = flag;
        }

        public static bool IsLockMovingInEditor(Dot dot)
        {
            return dot.myIsLockMovingInEditor;
        }

        /// <summary>
        /// Built per spot in SetupSpot and run at drop. It re-enables hover and, unless the dot is
        /// locked, copies the spot's local x and y into the dot, keeping its z. It then announces
        /// the move, refreshes the frame, marks the level dirty and updates the window's dot
        /// position. No snapshot is saved here.
        /// </summary>
        public ActionCallback CreateDotDragCallback(Entity entity, Dot dot, Spot spot)
        {
            return () =>
            {
                SpotEditorUtils.SetHoverEnabled(entity, true);
                if (!IsLockMovingInEditor(dot))
                {
                    float x = spot.transform.localPosition.x;
                    float y = spot.transform.localPosition.y;
                    dot.myPosition = new Vector3(x, y, dot.myPosition.z);
                    GameContext.eventRouter.fireEvent<DotMovedEvent>(new DotMovedEvent(dot));
                    spot.setFrame(GetSpotFrameForDot(dot));
                    SetDirty(true);
                    updateSelectedDotPosition();
                }
            };
        }

        /// <summary>
        /// Clears the undo history before loading, because the stored snapshots belong to the level
        /// being left.
        /// </summary>
        public static void LoadNextLevel()
        {
            LevelObject levelObject = LevelObject.getLevelObject();
            if (levelObject == null)
            {
                return;
            }
            int num = LevelObject.getNextLevelNumber(levelObject.getLevelNum());
            ClearHistory();
            DebugTools.LoadEditorLevel(Str.create("Data/Levels/level" + num.ToString("D3")));
        }

        public static void LoadPrevLevel()
        {
            LevelObject levelObject = LevelObject.getLevelObject();
            if (levelObject == null)
            {
                return;
            }
            int num = LevelObject.getPrevLevelNumber(levelObject.getLevelNum());
            ClearHistory();
            DebugTools.LoadEditorLevel(Str.create("Data/Levels/level" + num.ToString("D3")));
        }

        public void updateSelectedDotPosition()
        {
            levelEditorMainWindow.updateSelectedDotPosition();
        }

        /// <summary>
        /// Sorts the parts with TransformPositionComparer and uses the first non-decor part as the
        /// base, or the first part if all are decor. Each part is named by its object name plus its
        /// sorted index, and the base's name is stored under "base". One sequence, named after the
        /// base's default sequence at 30, holds one keyframe per part. The file is written, then
        /// registered and imported.
        /// </summary>
        private void CreateComposite(List<ForwardingEntity> entities, string compositeName)
        {
            EntityUtils.TransformPositionComparer comparer = new EntityUtils.TransformPositionComparer();
            entities.Sort(comparer);
            ForwardingEntity baseEntity = entities[0];
            int num = 0;
            string str = baseEntity.GetComponent<NameComponent>(NameComponent.index).Name?.ToString() + "0";
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i].GetComponent<ObjectTransform>(ObjectTransform.index).IsDecor() == false)
                {
                    str = entities[i].GetComponent<NameComponent>(NameComponent.index).Name.ToString() + i.ToString();
                    baseEntity = entities[i];
                    num = i;
                    break;
                }
            }
            AnimatorSerializer animatorSerializer = new AnimatorSerializer(Str.Empty, "", AnimatorType.meshAnimator);
            AnimatorObjectSerializer serializedObject = new AnimatorObjectSerializer(Str.create(compositeName), "composite", true, false);
            animatorSerializer.addObject(serializedObject);
            serializedObject.Serializer.add("base", str);
            MeshAnimator animator = baseEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
            AnimatorSequenceSerializer sequenceSerializer = new AnimatorSequenceSerializer(serializedObject, animator.getSequenceName(animator.getDefaultSequence()).ToString(), 30);
            serializedObject.addSequence(sequenceSerializer);
            // Parts are stacked 0.0001 apart in z, counted from the base: with the base at index
            // 2, part 0 gets -0.0002 and part 3 gets 0.0001.
            float z = 0.0001f;
            JsonSerializer.Array array = sequenceSerializer.Serializer.addArray("keyframes", null);
            for (int j = 0; j < entities.Count; j++)
            {
                Str partName = entities[j].GetComponent<NameComponent>(NameComponent.index).Name;
                string text = partName.ToString() + j.ToString();
                AnimatorPartSerializer animatorPartSerializer = new AnimatorPartSerializer(partName.ToString(), text, PartTypeEnum.normal);
                serializedObject.addPart(animatorPartSerializer);
                JsonSerializer j2 = array.addItem();
                CreateKeyFrame(entities[j], baseEntity, z * (j - num), Str.create(text)).serialize(j2);
            }
            // A single frame covering the whole texture, from 0 to 1 in both directions.
            AnimatorFrameSerializer item = new AnimatorFrameSerializer
            {
                PX = 0f,
                PY = 0f,
                W = 1f,
                H = 1f,
                U = 0f,
                V = 0f,
                CU = 1f,
                CV = 1f
            };
            sequenceSerializer.addFrame(item);
            string fileName = "Assets/Resources/Common/Animation/custom/createdInEditor/" + compositeName + "MA.txt";
            if (File.Exists(fileName))
            {
                Debug.LogError("Файл " + compositeName + " уже существует. Файл перезаписан");
            }
            animatorSerializer.writeToFile(fileName, true);
            Debug.Log("Файл сохранен в " + fileName);
            // Added after writeToFile, for the in-memory registration that follows; category
            // copies the "t" entry, or an empty string if it is absent.
            serializedObject.Serializer.add("ver", "1.0");
            serializedObject.Serializer.add("format", "meshAnimator");
            serializedObject.Serializer.add("category", serializedObject.Serializer.getString("t", ""));
            AnimatorRegistry.registerNewObject(serializedObject.Serializer, null, false);
            AnimatorImporter.importAnimation(false);
            levelEditorMainWindow.updateObjectsDropDownList();
        }

        /// <summary>
        /// Records a part's state as one keyframe. It stores the sequence and camera when the part
        /// has a mesh animation, the transform relative to the base with scale and angles, and the
        /// colour with saturation and brightness times 100. Commands are play or stop, visibility,
        /// and a frame-rate command only when the sequence does not run at 30 FPS.
        /// </summary>
        private KeyFrame CreateKeyFrame(ForwardingEntity entity, ForwardingEntity baseEntity, float z, Str partName)
        {
            KeyFrame keyFrame = new KeyFrame();
            ObjectTransform transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            BaseObject part = transform.GetBaseObject();
            keyFrame.myPart = part;
            keyFrame.myPartName = partName;
            MeshAnimationComponent animationComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            if (animationComponent != null)
            {
                MeshAnimator animator = animationComponent.Animator();
                keyFrame.myFrame = 0;
                keyFrame.mySequence = animator.getCurrentSequenceName(false);
                keyFrame.myCamera = animator.getCameraIndex();
            }
            KeyParameter.TransformParameter transformParameter = new KeyParameter.TransformParameter();
            Vector3 offset = Vector3.zero;
            // The base entity keeps a zero offset, so the base part's position becomes the
            // composite's origin.
            if (entity != baseEntity)
            {
                Vector3 basePosition = baseEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition3D();
                offset = transform.GetPosition3D() - basePosition;
            }
            transformParameter.X = offset.x;
            transformParameter.Y = offset.y;
            transformParameter.Z = z;
            transformParameter.ScaleX = transform.GetScaleX();
            transformParameter.ScaleY = transform.GetScaleY();
            transformParameter.Angle = transform.GetXYAngle();
            transformParameter.XZAngle = transform.GetXZAngle();
            keyFrame.addTweenParameters(transformParameter);
            Vector4 hsba = part.rendererHolder.getHSBA();
            Vector4 rgbt = part.rendererHolder.getRGBT();
            KeyParameter.ColorParameter colorParameter = new KeyParameter.ColorParameter();
            colorParameter.Hue = hsba.x;
            colorParameter.Saturation = hsba.y * 100;
            colorParameter.Brightness = hsba.z * 100;
            colorParameter.Alpha = hsba.w;
            colorParameter.RedTint = rgbt.x;
            colorParameter.GreenTint = rgbt.y;
            colorParameter.BlueTint = rgbt.z;
            colorParameter.Tint = rgbt.w;
            colorParameter.IsBlending = part.rendererHolder.IsBlending;
            colorParameter.HueChangeList = part.rendererHolder.getHueChangeList();
            keyFrame.addTweenParameters(colorParameter);
            keyFrame.myCommands = new ActionList<KeyFrameCommand>(8);
            AnimationComponent playback = entity.GetComponent<AnimationComponent>(AnimationComponent.index);
            if (playback != null)
            {
                if (playback.IsPlaying())
                {
                    keyFrame.myCommands.add(new PlayCommand());
                }
                else
                {
                    keyFrame.myCommands.add(new StopCommand());
                }
            }
            keyFrame.myCommands.add(new VisibleCommand(part.Visible));
            if (animationComponent != null && animationComponent.Animator().getCurrentSequence().myFPS != 30f)
            {
                keyFrame.myCommands.add(new SetFPSCommand((int)animationComponent.Animator().getCurrentSequence().myFPS));
            }
            JsonSerializer serializer = new JsonSerializer();
            keyFrame.serialize(serializer);
            return keyFrame;
        }

        /// <summary>
        /// Stores the flag and applies it to every entity with a SpotComponent. A spot is visible
        /// only when the flag is on and its layer is visible, so turning the flag on does not
        /// reveal spots on hidden layers.
        /// </summary>
        public static void SetSpotsVisible(bool visible)
        {
            LevelEditorConfig.SetBool("GlobalShowSpotsCheckbox", visible, true);
            IGenericIndexed<Entity> spots = GameContext.entityEngine.getEntities(GameContext.entityEngine.createFilter(new Type[] { typeof(SpotComponent) }).build());
            for (int i = 0; i < spots.size(); i++)
            {
                ForwardingEntity entity = (ForwardingEntity)spots.get(i).Unwrap();
                ObjectTransform component = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                LayerState.SetEntityVisible(entity, visible && LayerState.IsVisible(component.GetLayer()));
            }
        }

        /// <summary>
        /// Clicks with Alt or Ctrl held are ignored here. A click that hits nothing, or any
        /// non-left click, clears the selection. A non-left click also opens the context menu at
        /// the mouse position, keeping the menu's own z, unless it is already open.
        /// </summary>
        private void OnMouseClick(MouseClickEvent event_)
        {
            if (!GameContext.isEditorMode() || myIsMovingLevel)
            {
                return;
            }
            if (GameContext.windowManager.isAnyAltPressed() || GameContext.windowManager.isAnyControlPressed())
            {
                return;
            }
            if (GameContext.windowManager.isRaycastHitsEmpty() || !event_.isLeftButtonClick)
            {
                SelectionManager.DeselectAll(this, true);
            }
            if (!event_.isLeftButtonClick && !myContextMenu.isActive())
            {
                myContextMenu.setActive(true);
                GameContext.windowManager.addWindow(myContextMenu, WindowType.SystemTopNoModal);
                Vector3 menuPosition = myContextMenu.transform.position;
                Vector3 mousePosition = GameContext.getCamera().ScreenToWorldPoint(WindowManager.getMousePoint());
                myContextMenu.transform.position = new Vector3(mousePosition.x, mousePosition.y, menuPosition.z);
            }
        }

        /// <summary>
        /// The bounds are in viewport space, because each entity's world position is converted with
        /// WorldToViewportPoint before the test. A zero-size band or a held Ctrl ignores the event.
        /// Without Shift, the selection is replaced by the entities inside; with Shift, each entity
        /// inside toggles. Panels are refreshed once at the end.
        /// </summary>
        private void OnRubberBandSelection(RubberBandSelectionEvent event_)
        {
            if (SelectionManager.SuppressEvents)
            {
                return;
            }
            if (!GameContext.isEditorMode() || myIsMovingLevel)
            {
                return;
            }
            if ((event_.bounds.size.x == 0f && event_.bounds.size.y == 0f) || GameContext.windowManager.isAnyControlPressed())
            {
                return;
            }
            bool isShift = GameContext.windowManager.isAnyShiftPressed();
            if (!isShift)
            {
                SelectionManager.DeselectAll(this, true);
            }
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject == null)
            {
                return;
            }
            for (int i = 0; i < GameSettings.LayersNumber(); i++)
            {
                IIndexedCollection<ForwardingEntity> entities = levelObject.getEntities(i);
                for (int j = entities.size() - 1; j >= 0; j--)
                {
                    ForwardingEntity entity = entities.get(j);
                    ObjectTransform component = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
                    if (event_.bounds.Contains(GameContext.getCamera().WorldToViewportPoint(component.GetBaseObject().transform.position)))
                    {
                        if (isShift)
                        {
                            if (SelectionManager.IsSelected(entity))
                            {
                                SelectionManager.DeselectObject(entity, this, false);
                            }
                            else
                            {
                                SelectionManager.SelectObject(entity, this, false, false);
                            }
                        }
                        else if (!SelectionManager.IsSelected(entity))
                        {
                            SelectionManager.SelectObject(entity, this, false, false);
                        }
                    }
                }
            }
            RefreshSelection(false);
        }
    }
}
