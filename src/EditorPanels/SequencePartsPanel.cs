/*
 * Foldable editor panel that loads its layout from a window file and wires two drop-down lists to
 * the shared CompositeAnimatorEditor. Picking a part name selects that part, or clears the
 * selection when the main part is picked. Picking a type sets the part type. LoadPartData fills
 * both lists from an entity's name and its animator part type, unless ApplyFoldState returns true
 * first.
 */
using ni.ui;
using ni.game.based;
using ni.utils.str;
using ni.game.based.ui;
using Tweening;
using App;
using Editor;

namespace EditorPanels
{
    public class SequencePartsPanel : FoldableComponent
    {
        static readonly Str str_MeshAnimatorSequencePartsPanelPath = Str.create("Data/Windows/MeshAnimatorSequencePartsPanel");
        static readonly Str str_MainPartName = Str.create("Main");
        DropDownListMesh mySequencePartsList;
        DropDownListMesh mySequencePartTypeList;
        CompositeAnimatorEditor myMeshAnimatorEditor;
        /// <summary>
        /// The layout file is loaded and attached as a child before the drop-downs are looked up by
        /// name, so getChildByName searches a populated panel.
        /// </summary>
        protected override void onCreated()
        {
            myMeshAnimatorEditor = DebugTools.GetMeshAnimatorEditor();
            myComponentPanelName = "SequenceParts";
            myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(myComponentPanelName);
            myPanel.loadFromFile(str_MeshAnimatorSequencePartsPanelPath);
            addChild(myPanel);
            base.onCreated();
            mySequencePartsList = getChildByName<DropDownListMesh>("SequencePartsList");
            mySequencePartsList.setOnSelectItemDelegate(onSequencePartListChanged);
            mySequencePartTypeList = getChildByName<DropDownListMesh>("SequencePartTypeList");
            mySequencePartTypeList.setOnSelectItemDelegate(onSequencePartTypeListChanged);
        }

        public override void OnFoldChanged(bool value)
        {
            base.OnFoldChanged(value);
            // The fold value sets only the parts list read-only; the type list keeps its state.
            mySequencePartsList.setReadOnly(value);
        }

        void onSequencePartListChanged()
        {
            // ReferenceEquals compares Str instances, not text, so this branch is taken only when
            // the selected item is the very object held in str_MainPartName.
            if(ReferenceEquals(mySequencePartsList.getSelectedItem(), str_MainPartName))
            {
                myMeshAnimatorEditor.ClearSelection(true);
            }
            else
            {
                myMeshAnimatorEditor.SelectSinglePart(myMeshAnimatorEditor.GetPartEntity(mySequencePartsList.getSelectedItem()));
            }
        }

        void onSequencePartTypeListChanged()
        {
            myMeshAnimatorEditor.SetPartType(mySequencePartTypeList.getSelectedItem());
        }

        public bool LoadPartData(Entity entity)
        {
            // When ApplyFoldState returns true the lists are not refilled, yet the method still
            // returns true; every path returns true.
            if(ApplyFoldState())
            {
                return true;
            }
            mySequencePartsList.initialize(myMeshAnimatorEditor.GetPartNames());
            NameComponent mhf = entity.GetComponent<NameComponent>(NameComponent.index);
            mySequencePartsList.setSelectedItem(mhf.NameComponentData);
            // Options are the PartTypeEnum member names and the selection below is the animator's
            // PartType converted to text, so the two match by name.
            mySequencePartTypeList.initialize(System.Enum.GetNames(typeof(PartTypeEnum)));
            MeshAnimationComponent mesh = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            mySequencePartTypeList.setSelectedItem(Str.create(mesh.Animator().PartType.ToString()));
            return true;
        }
    }
}
