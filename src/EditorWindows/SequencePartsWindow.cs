/*
 * Properties window that holds the sequence part name and part type drop-downs. After base
 * creation it finds both lists by name, sends their selections to the shared
 * CompositeAnimatorEditor, and refills them from an entity's name and animator part type. Window
 * position and visibility are stored under the three keys returned below. LoadMainEntity fills the
 * lists from the editor's main entity.
 */
using ni.ui;
using ni.game.based;
using ni.utils.str;
using ni.game.based.ui;
using App;
using Editor;

namespace EditorWindows
{
    public class SequencePartsWindow : PropertiesWindowBase
    {
        static readonly Str str_MeshAnimatorSequencePartsPanelPath = Str.create("Data/Windows/MeshAnimatorSequencePartsPanel");
        static readonly Str str_MainPartName = Str.create("Main");
        DropDownListMesh mySequencePartsList;
        DropDownListMesh mySequencePartTypeList;
        CompositeAnimatorEditor myMeshAnimatorEditor;
        public override string PositionXKey() { return "MeshAnimatorSequencePartsWindowX"; }
        public override string PositionYKey() { return "MeshAnimatorSequencePartsWindowY"; }
        public override string ActiveKey() { return "MeshAnimatorSequencePartsWindowActive"; }
        protected override void onCreated()
        {
            base.onCreated();
            myMeshAnimatorEditor = DebugTools.GetMeshAnimatorEditor();
            mySequencePartsList = getChildByName<DropDownListMesh>("SequencePartsList");
            mySequencePartsList.setOnSelectItemDelegate(onSequencePartListChanged);
            mySequencePartTypeList = getChildByName<DropDownListMesh>("SequencePartTypeList");
            mySequencePartTypeList.setOnSelectItemDelegate(onSequencePartTypeListChanged);
        }

        /// <summary>
        /// Read-only mode is applied to both drop-downs, on top of whatever the base class sets.
        /// </summary>
        public override void SetComponentsReadOnly(bool value)
        {
            base.SetComponentsReadOnly(value);
            mySequencePartsList.setReadOnly(value);
            mySequencePartTypeList.setReadOnly(value);
        }

        void onSequencePartListChanged()
        {
            // Because this is a reference comparison, only the same Str instance as
            // str_MainPartName clears the selection. Any other item is looked up as a part entity
            // and selected alone.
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

        public bool LoadMainEntity()
        {
            return LoadPartData(myMeshAnimatorEditor.myMainEntity);
        }

        /// <summary>
        /// Unlike the foldable panel, this version has no fold check: it always refills both lists
        /// and returns true. The parts list selects the entity's NameComponentData. The type list
        /// offers the PartTypeEnum names and selects the animator's PartType as text.
        /// </summary>
        public bool LoadPartData(Entity entity)
        {
            mySequencePartsList.initialize(myMeshAnimatorEditor.GetPartNames());
            NameComponent mhf = entity.GetComponent<NameComponent>(NameComponent.index);
            mySequencePartsList.setSelectedItem(mhf.NameComponentData);
            mySequencePartTypeList.initialize(System.Enum.GetNames(typeof(PartTypeEnum)));
            MeshAnimationComponent mesh = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            mySequencePartTypeList.setSelectedItem(Str.create(mesh.Animator().PartType.ToString()));
            return true;
        }
    }
}
