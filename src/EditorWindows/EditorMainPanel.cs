using System;
using System.Collections.Generic;
using App;
using Editor;
using EditorEvents2;
using EditorPanels;
using ni.animation;
using ni.game.based;
using ni.game.based.ui;
using ni.leveleditor;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace EditorWindows
{
    /// <summary>
    ///     The level editor's toolbar: exit, save and reload buttons; the type of object a ctrl+click places
    ///     (a category, then a spot type or an animator of it); the additional window shown beside the level
    ///     (properties, layers, globals); switches for the spots, the objects' info, the rendering and fog windows.
    /// </summary>
    public class EditorMainPanel : UIWindowBase
    {
        private const string SPOTS_CATEGORY = "Spots";

        public NIButton myExitButton;
        public NIButton mySaveButton;
        public NIButton myReloadButton;
        public bool isAdditionalWindowVisible;

        private LevelEditorWindow2 myEditorLevelWindow;
        private PropertyListPanel myAdditionalWindow;
        private DropDownListMesh myCategoriesDropDownList;
        private ResourceIconDropDown myObjectsDropDownList;
        private DropDownListMesh myAdditionalWindowSelector;
        private NICheckbox myShowSpotsCheckbox;

        protected override void onCreated()
        {
            base.onCreated();
            myExitButton = getChildByName<NIButton>("ExitButton");
            mySaveButton = getChildByName<NIButton>("SaveButton");
            myReloadButton = getChildByName<NIButton>("ReloadButton");
            myObjectsDropDownList = getChildByName<ResourceIconDropDown>("ObjectsDropDownList");
            myAdditionalWindowSelector = getChildByName<DropDownListMesh>("AdditionalWindowSelector");
            myCategoriesDropDownList = getChildByName<DropDownListMesh>("CategoriesDropDownList");
            if (myCategoriesDropDownList != null)
            {
                List<string> categories = new List<string> { SPOTS_CATEGORY };
                categories.AddRange(AnimatorRegistry.getNotEmptyCategories());
                myCategoriesDropDownList.initialize(categories);
                myCategoriesDropDownList.setSelectedItem(Str.create(LevelEditorConfig.GetString("LastSelectedObjectCategory", SPOTS_CATEGORY)));
                myCategoriesDropDownList.setOnSelectItemDelegate(() =>
                {
                    LevelEditorConfig.SetString("LastSelectedObjectCategory", myCategoriesDropDownList.getSelectedItem().String, true);
                    updateDotTypeDropDownList();
                });
            }
            updateDotTypeDropDownList();
            myShowSpotsCheckbox = addCheckbox("ShowSpotsCheckbox", "GlobalShowSpotsCheckbox", true, LevelEditor2.SetSpotsVisible);
            addCheckbox("ShowObjectsInfoCheckbox", "ShowObjectsInfo", false, null);
            addCheckbox("ShowRenderingCheckbox", "ShowRenderingWindow", false, isChecked => myEditorLevelWindow.SetRenderingWindowActive(isChecked));
            addCheckbox("ShowFowCheckbox", "ShowFOWWindow", false, isChecked => myEditorLevelWindow.SetFowWindowActive(isChecked));
        }

        /// <summary>The checkbox named so shows the config's flag; toggling it keeps the flag and tells the action.</summary>
        private NICheckbox addCheckbox(string name, string configKey, bool defaultValue, Action<bool> onToggled)
        {
            NICheckbox checkbox = getChildByName<NICheckbox>(name);
            if (checkbox != null)
            {
                checkbox.setChecked(LevelEditorConfig.GetBool(configKey, defaultValue));
                checkbox.addListener(button =>
                {
                    LevelEditorConfig.SetBool(configKey, checkbox.isChecked(), true);
                    if (onToggled != null)
                    {
                        onToggled(checkbox.isChecked());
                    }
                });
            }
            return checkbox;
        }

        public void setEditorLevelWindow(LevelEditorWindow2 editorLevelWindow)
        {
            myEditorLevelWindow = editorLevelWindow;
        }

        /// <summary>The selector lists the additional window types, the last chosen selected; choosing one shows it.</summary>
        public void fillAdditionalWindowSelector()
        {
            if (myAdditionalWindowSelector == null)
            {
                return;
            }
            myAdditionalWindowSelector.initialize(Enum.GetNames(typeof(AdditionalWindowType)));
            int type = LevelEditorConfig.GetInt("LastAdditionalWindowType", (int)AdditionalWindowType.PROPERTIES);
            myAdditionalWindowSelector.setSelectedItem(Str.create(((AdditionalWindowType)type).ToString()));
            myAdditionalWindowSelector.setOnSelectItemDelegate(() =>
                myEditorLevelWindow.SetAdditionalWindowType((AdditionalWindowType)myAdditionalWindowSelector.getSelectedItemIndex()));
        }

        /// <summary>Shows the window beside the level, filled anew from the selection, in place of the one shown before (none when null).</summary>
        public void setAdditionalWindow(PropertyListPanel window)
        {
            if (myAdditionalWindow != null && myAdditionalWindow != window)
            {
                myAdditionalWindow.hideNow();
            }
            myAdditionalWindow = window;
            isAdditionalWindowVisible = window != null;
            if (window != null)
            {
                window.showNow();
                window.Reset();
            }
        }

        /// <summary>The type of object a ctrl+click places: a spot type or an animator; null when none is chosen.</summary>
        public Str getDotTypeName()
        {
            return myObjectsDropDownList != null ? myObjectsDropDownList.getSelectedItem() : null;
        }

        /// <summary>Lists the spot types or the animators of the chosen category, keeping the chosen one if it is still there.</summary>
        public void updateDotTypeDropDownList()
        {
            if (myObjectsDropDownList == null || myCategoriesDropDownList == null)
            {
                return;
            }
            Str selected = getDotTypeName();
            List<Str> types;
            if (myCategoriesDropDownList.getSelectedItemIndex() <= 0)
            {
                types = EELevelObject.getSpotTypeNames();
                myObjectsDropDownList.setOnSetupItemButtonDelegate((index, button) => myObjectsDropDownList.SetSpotIcon(index, index));
            }
            else
            {
                types = AnimatorRegistry.getTypesForCategory(myCategoriesDropDownList.getSelectedItem().String);
                types.Sort();
                myObjectsDropDownList.setOnSetupItemButtonDelegate((index, button) =>
                    myObjectsDropDownList.SetResourceIcon(index, myObjectsDropDownList.getItem(index), new Vector2(0.24f, 0.24f)));
            }
            myObjectsDropDownList.initialize(types);
            if (selected != null && types.Contains(selected))
            {
                myObjectsDropDownList.setSelectedItem(selected);
            }
        }

        /// <summary>With one spot selected, the panel turns to its type (the Spots category, its spot type chosen).</summary>
        public void tryToChangeSpotType()
        {
            if (SelectionManager.GetSelectedCount() != 1 || myCategoriesDropDownList == null)
            {
                return;
            }
            SpotComponent spot = SelectionManager.GetSingleSelected().GetComponent<SpotComponent>(SpotComponent.index);
            if (spot == null)
            {
                return;
            }
            myCategoriesDropDownList.setSelectedItem(Str.create(SPOTS_CATEGORY));
            updateDotTypeDropDownList();
            myObjectsDropDownList.setSelectedItem(EELevelObject.getSpotTypeNames()[spot.mySpot.getType()]);
        }

        /// <summary>Reads the lists again: the categories' objects and the additional window types.</summary>
        public void reinit()
        {
            updateDotTypeDropDownList();
            fillAdditionalWindowSelector();
        }

        /// <summary>Ticks the spots' checkbox (its action is not run: the caller shows or hides the spots).</summary>
        public void SetShowSpotsChecked(bool isChecked)
        {
            if (myShowSpotsCheckbox != null)
            {
                myShowSpotsCheckbox.setChecked(isChecked);
            }
        }

        protected override void onChangeScreenSize(GameEventOne evt)
        {
            base.onChangeScreenSize(evt);
            if (myEditorLevelWindow != null)
            {
                myEditorLevelWindow.PositionAdditionalWindows();
            }
        }
    }
}
