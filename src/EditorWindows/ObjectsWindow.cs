/*
 * Toolbar window for choosing what to edit. A category dropdown holds a leading "Spots" entry plus
 * the animator registry's non-empty categories, and it fills an objects dropdown. Picking an
 * object fires an ObjectSelectionEvent that carries the current objects or library mode. The
 * window proposes a free new-object name, strips it to lowercase letters and digits, and fires an
 * ObjectTypeEvent when asked. The last category and several checkbox states are kept in
 * LevelEditorConfig. AttachToMainWindow stores the main window that the show-properties and
 * hide/show handlers use, and the toolbar snaps to the left or right screen edge on creation and
 * on each GameEventOne.
 */
using Tweening;
using EditorEvents2;
using App;
using Audio;
using Editor;
using EditorEvents;
using EditorPanels;
using ni.animation;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ni;
using ni.camera;
using ni.game.gameresources;
using ni.game.gameresources.events;
using UnityEngine;

namespace EditorWindows
{
	public class ObjectsWindow : UIWindowBase
	{
		/// <summary>
		/// True is objects mode and false is library mode; the two mode buttons are enabled
		/// opposite to it, so only the other mode can be picked.
		/// </summary>
		public bool myIsObjectsMode = true;

		public NIButton myExitButton;

		public NIButton mySaveButton;

		public NIButton myReloadButton;

		public NIButton myTimelineButton;

		private NIButton myMoveToolbarButton;

		private NIButtonMesh myShowPropertiesButton;

		private NIButton myHideButton;

		public NICheckbox myShowObjectsInfoCheckbox;

		private NICheckbox myTechPartActiveCheckbox;

		private DropDownListMesh myCategoriesDropDownList;

		private ResourceIconDropDown myObjectsDropDownList;

		private NIButton myShowUIButton;

		private NIButtonMesh myNewObjectButton;

		public InputFieldObject myNewObjectNameInputField;

		private NIButton myObjectsButton;

		private NIButton myLibraryButton;

		private MeshAnimatorEditorWindow myMainWindow;

		public bool isAdditionalWindowVisible;

		private void SetupSpotItemButton(int index, NIButton button)
		{
			// For spots, the icon index is the item index itself.
			this.myObjectsDropDownList.SetSpotIcon(index, index);
		}

		private void OnActionEvent(ActionEvent actionEvent)
		{
			// Only the HIDE_EDITOR_UI action is handled; every other action is ignored.
			if (actionEvent.ACTION != "HIDE_EDITOR_UI")
			{
				return;
			}
			bool flag = this.myShowUIButton != null;
			if (flag)
			{
				// The show button takes the hide button's position, so it appears where the user
				// just clicked.
				this.myShowUIButton.transform.position = this.myHideButton.transform.position;
				this.myShowUIButton.setActive(true);
			}
			this.myMainWindow.SetWindowActive(false);
		}

		private void OnShowUIButtonPressed(NIButtonBase button)
		{
			this.myMainWindow.SetWindowActive(true);
			bool flag = this.myShowUIButton != null;
			if (flag)
			{
				this.myShowUIButton.setActive(false);
			}
		}

		public void AttachToMainWindow(MeshAnimatorEditorWindow mainWindow)
		{
			this.myMainWindow = mainWindow;
			this.myShowUIButton = BaseObject.createObject<NIButton>(null, true);
			this.myShowUIButton.setSprites("Textures/editor/editor_button0");
			this.myShowUIButton.applyModifications();
			this.myShowUIButton.setEnabled(true);
			this.myShowUIButton.setHoverable(true);
			SpriteObject spriteObject = BaseObject.createObject<SpriteObject>(null, true);
			spriteObject.setSprite(Str.create("Textures/editor/plus_icon"), false);
			this.myShowUIButton.addChild(spriteObject, Vector3.zero, false);
			ComponentUtils.setLocalZ(spriteObject.transform, -0.001f);
			// The show button is parented to the main window and stays hidden until a
			// HIDE_EDITOR_UI action.
			this.myMainWindow.addChild(this.myShowUIButton, Vector3.zero, false);
			this.myShowUIButton.setActive(false);
			bool flag = this.myShowUIButton != null;
			if (flag)
			{
				this.myShowUIButton.addListener(new NIButtonBase.onButtonPressed(this.OnShowUIButtonPressed));
			}
			this.listenEvents<ActionEvent>(new EventCallback<ActionEvent>(this.OnActionEvent));
		}

		protected override void onCreated()
		{
			base.onCreated();
			this.myObjectsDropDownList = this.getChildByName<ResourceIconDropDown>("ObjectsDropDownList");
			this.myCategoriesDropDownList = this.getChildByName<DropDownListMesh>("CategoriesDropDownList");
			bool flag = this.myCategoriesDropDownList != null;
			if (flag)
			{
				// "Spots" is always index 0, and RefreshObjectList relies on index 0 meaning
				// spots.
				List<string> list = new List<string>
				{
					"Spots"
				};
				list.AddRange(AnimatorRegistry.getNotEmptyCategories());
				this.myCategoriesDropDownList.initialize(list);
				// Restores the last chosen category, or "Spots" if none was saved.
				this.myCategoriesDropDownList.setSelectedItem(Str.create(LevelEditorConfig.GetString("LastSelectedObjectCategory", "Spots")));
				this.myCategoriesDropDownList.setOnSelectItemDelegate(new ActionCallback(this.OnCategorySelected));
				this.myCategoriesDropDownList.setActive(false);
				this.myCategoriesDropDownList.setActive(true);
			}
			// The object list is filled after the category is restored, so it matches that
			// category.
			this.RefreshObjectList();
			this.mySaveButton = this.getChildByName<NIButton>("SaveButton");
			this.myReloadButton = this.getChildByName<NIButton>("ReloadButton");
			this.myTimelineButton = this.getChildByName<NIButton>("TimelineButton");
			this.myShowPropertiesButton = this.getChildByName<NIButtonMesh>("ShowPropertiesButton");
			this.myShowPropertiesButton.addListener(new NIButtonBaseMesh.onButtonPressed(this.OnShowPropertiesPressed));
			this.myExitButton = this.getChildByName<NIButton>("ExitButton");
			this.myShowObjectsInfoCheckbox = this.getChildByName<NICheckbox>("ShowObjectsInfoCheckbox");
			bool flag2 = this.myShowObjectsInfoCheckbox != null;
			if (flag2)
			{
				this.myShowObjectsInfoCheckbox.setChecked(LevelEditorConfig.GetBool("ShowObjectsInfo", true));
				this.myShowObjectsInfoCheckbox.addListener(new NIButtonBase.onButtonPressed(this.OnShowObjectsInfoToggled));
			}
			this.myHideButton = this.getChildByName<NIButton>("HideButton");
			this.myNewObjectButton = this.getChildByName<NIButtonMesh>("NewObjectButton");
			this.myNewObjectButton.addListener(new NIButtonBaseMesh.onButtonPressed(this.OnNewObjectPressed));
			this.myNewObjectNameInputField = this.getChildByName<InputFieldObject>("NewObjectNameInputField");
			string text = "newobject";
			int num = 1;
			// Finds a name used by neither an animation file nor the registry: "newobject", then
			// "newobject1", "newobject2" and so on, with num trailing one step behind the name it
			// builds.
			while (File.Exists(CompositeAnimatorEditor.BuildAnimationPath(text)) || AnimatorRegistry.getJson(Str.create(text)) != null)
			{
				text = "newobject" + num.ToString();
				num++;
			}
			this.myNewObjectNameInputField.setText(text);
			// The name is sanitized each time editing ends.
			this.myNewObjectNameInputField.setOnEndEditDelegate(new ActionCallback(this.SanitizeNewObjectName));
			this.myNewObjectNameInputField.setActive(false);
			this.myNewObjectNameInputField.setActive(true);
			this.myObjectsButton = this.getChildByName<NIButton>("ObjectsButton");
			this.myObjectsButton.addListener(new NIButtonBase.onButtonPressed(this.OnObjectsButtonPressed));
			this.myLibraryButton = this.getChildByName<NIButton>("LibraryButton");
			this.myLibraryButton.addListener(new NIButtonBase.onButtonPressed(this.OnLibraryButtonPressed));
			// The mode buttons start in the state that SetObjectsMode also sets.
			this.myObjectsButton.setEnabled(!this.myIsObjectsMode);
			this.myLibraryButton.setEnabled(this.myIsObjectsMode);
			this.myTechPartActiveCheckbox = this.getChildByName<NICheckbox>("TechPartActiveCheckbox");
			bool flag3 = this.myTechPartActiveCheckbox != null;
			if (flag3)
			{
				// The saved checked state is applied through a job named
				// InitTechPartActiveCheckbox on the job processor, not set directly here.
				GameContext.jobProcessor.Schedule(0, new VoidAction(this.InitTechPartActiveCheckbox), "InitTechPartActiveCheckbox", false, 0);
				this.myTechPartActiveCheckbox.addListener(new NIButtonBase.onButtonPressed(this.OnTechPartActiveToggled));
			}
			this.myMoveToolbarButton = this.getChildByName<NIButton>("MoveToolbarButton");
			bool flag4 = this.myMoveToolbarButton != null;
			if (flag4)
			{
				this.myMoveToolbarButton.addListener(new NIButtonBase.onButtonPressed(this.OnMoveToolbarPressed));
			}
			this.listenEvents<GameEventOne>(new EventCallback<GameEventOne>(this.OnGameEventOne));
			// The initial x sign picks which edge the toolbar snaps to.
			this.SnapToScreenEdge();
		}

		private void RefreshObjectList()
		{
			bool flag = this.myObjectsDropDownList != null && this.myCategoriesDropDownList != null;
			if (flag)
			{
				List<Str> list = null;
				// Index 0 is the "Spots" entry added in onCreated, so spot type names are listed;
				// any other index lists the registry types of that category.
				bool flag2 = this.myCategoriesDropDownList.getSelectedItemIndex() == 0;
				if (flag2)
				{
					list = EELevelObject.getSpotTypeNames();
					// Spots get index-based icons, while registry types get icons looked up by
					// item name at 0.24 scale.
					this.myObjectsDropDownList.setOnSetupItemButtonDelegate(new NIDropDownList.OnSetupItemButtonDelegate(this.SetupSpotItemButton));
				}
				else
				{
					list = AnimatorRegistry.getTypesForCategory(this.myCategoriesDropDownList.getSelectedItem().String);
					// Registry types are sorted before display; spot names keep their given order.
					list.Sort();
					this.myObjectsDropDownList.setOnSetupItemButtonDelegate(new NIDropDownList.OnSetupItemButtonDelegate(this.SetupResourceItemButton));
				}
				this.myObjectsDropDownList.initialize(list);
				this.myObjectsDropDownList.setOnSelectItemDelegate(new NIDropDownList.OnSelectItemDelegate(this.OnObjectSelected));
			}
		}

		private void SetupResourceItemButton(int index, NIButton button)
		{
			Str item = this.myObjectsDropDownList.getItem(index);
			this.myObjectsDropDownList.SetResourceIcon(index, item, new Vector2(0.24f, 0.24f));
		}

		private void OnObjectSelected()
		{
			Debug.Log("OBJECT " + this.myObjectsDropDownList.getSelectedItem() + " IS SELECTED FOR EDIT");
			// The event carries the chosen name together with the current mode.
			GameContext.eventRouter.fireEvent<ObjectSelectionEvent>(new ObjectSelectionEvent(this.myObjectsDropDownList.getSelectedItem(), this.myIsObjectsMode));
		}

		private void OnShowPropertiesPressed(NIButtonBaseMesh button)
		{
			this.myMainWindow.HidePropertiesPanel();
		}

		private void OnCategorySelected()
		{
			this.RefreshObjectList();
			// The chosen category name is stored so the next onCreated restores it.
			LevelEditorConfig.SetString("LastSelectedObjectCategory", this.myCategoriesDropDownList.getSelectedItem().String, true);
		}

		private void OnShowObjectsInfoToggled(NIButtonBase button)
		{
			LevelEditorConfig.SetBool("ShowObjectsInfo", this.myShowObjectsInfoCheckbox.isChecked(), true);
		}

		private void OnNewObjectPressed(NIButtonBaseMesh button)
		{
			GameContext.eventRouter.fireEvent<ObjectTypeEvent>(new ObjectTypeEvent(Str.create(this.myNewObjectNameInputField.getText())));
		}

		private void SanitizeNewObjectName()
		{
			// Lowercases the text, then drops every character outside a-z and 0-9, so "My Obj-2"
			// becomes "myobj2".
			this.myNewObjectNameInputField.setText(Regex.Replace(this.myNewObjectNameInputField.getText().ToLower(), "[^a-z0-9]", string.Empty));
		}

		private void OnObjectsButtonPressed(NIButtonBase button)
		{
			this.SetObjectsMode(true);
		}

		private void OnLibraryButtonPressed(NIButtonBase button)
		{
			this.SetObjectsMode(false);
		}

		private void InitTechPartActiveCheckbox()
		{
			this.myTechPartActiveCheckbox.setChecked(LevelEditorConfig.GetBool("TechPartActive", true));
		}

		private void OnTechPartActiveToggled(NIButtonBase button)
		{
			LevelEditorConfig.SetBool("TechPartActive", this.myTechPartActiveCheckbox.isChecked(), true);
			// The saved setting and the editor's tech part highlight both follow the checkbox.
			DebugTools.GetMeshAnimatorEditor().ShowTechPartHighlight(this.myTechPartActiveCheckbox.isChecked());
		}

		private void OnMoveToolbarPressed(NIButtonBase button)
		{
			Vector3 position = base.transform.position;
			// Mirrors the toolbar across x = 0, so x = -6 becomes 6.
			base.transform.position = ComponentUtils.WithX(position, -position.x);
		}

		/// <summary>
		/// Keeps the mode flag and the two mode buttons in step; the new mode only reaches
		/// listeners with the next ObjectSelectionEvent.
		/// </summary>
		public void SetObjectsMode(bool isObjectsMode)
		{
			this.myIsObjectsMode = isObjectsMode;
			this.myObjectsButton.setEnabled(!this.myIsObjectsMode);
			this.myLibraryButton.setEnabled(this.myIsObjectsMode);
		}

		public Str GetSelectedObjectName()
		{
			return this.myObjectsDropDownList.getSelectedItem();
		}

		private void OnGameEventOne(GameEventOne gameEvent)
		{
			this.SnapToScreenEdge();
		}

		private void SnapToScreenEdge()
		{
			Vector3 position = base.transform.position;
			// Windows at or left of x = 0 snap to the left edge. A left x of -8 and a width of 4
			// give a center of -6, and the right edge mirrors this.
			bool flag = position.x <= 0f;
			if (flag)
			{
				base.transform.position = ComponentUtils.WithX(position, CameraUtils.getLeftBottomPoint().x + this.getWindowSize().x / 2f);
			}
			else
			{
				base.transform.position = ComponentUtils.WithX(position, CameraUtils.getRightTopPoint().x - this.getWindowSize().x / 2f);
			}
		}
	}
}
