/*
 * Edits registry-wide settings for the type of the shown mesh animator through AnimatorRegistry:
 * an FPS value per sequence and a category, keyed by the animator's name and sequence name.
 * ShowMeshAnimator fills the controls and registers delegates that write into the registry, and
 * FPS edits are also pushed onto every animator of the same type in the current level. Nothing is
 * saved until apply or GetWindowWidth calls saveRegistry.
 */
using App;
using Collections;
using Editor;
using EditorEvents;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using Tweening;

namespace EditorPanels
{
    public class MeshAnimatorGlobalPanel : FoldableComponent
    {
        private NISpinControl myFPSSpinControl;
        private NIDropDownList myMoveToCategoryDropDownList;
        private NIDropDownList mySequenceDropDownList;
        
        private static readonly Str strEditorMeshAnimatorGlobalPropertiesPath = Str.create("Data/Windows/EditorMeshAnimatorGlobalProperties");

        /// <summary>
        /// Animator shown last; the delegates read this field when they run, not when they are
        /// registered.
        /// </summary>
        private ni.animation.mesh.MeshAnimator myMeshAnimator;

        protected override void onCreated()
        {
            myComponentPanelName = "MeshAnimatorGlobals";
            
            myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(myComponentPanelName);
            myPanel.loadFromFile(strEditorMeshAnimatorGlobalPropertiesPath);

            addChild(myPanel);

            base.onCreated();
            
            myFPSSpinControl = getChildByName<NISpinControl>("FPSSpin");
            myMoveToCategoryDropDownList = getChildByName<NIDropDownList>("MoveToCategoryDropDownList");
            mySequenceDropDownList = getChildByName<NIDropDownList>("SequenceDropDownList");
        }
        
        public void ShowMeshAnimator(MeshAnimationComponent meshAnimationComponent)
        {
            // The fold check comes before myMeshAnimator is replaced, so when it returns true the
            // panel keeps the previously shown animator.
            if (ApplyFoldState())
            {
                return;
            }
            
            myMeshAnimator = meshAnimationComponent.Animator();

            int fps = ni.animation.AnimatorRegistry.getFPSFromRegistry(myMeshAnimator.getName().String, myMeshAnimator.getCurrentSequenceName(false).String);
            
            // A result of -1 means the registry holds no FPS for this animator and sequence, and
            // the control then shows 30.
            if (fps != -1)
            {
                myFPSSpinControl.setValue(fps, false);
            }
            else
            {
                myFPSSpinControl.setValue(30, false);
            }
            
            // A new FPS is applied first to every matching entity in the level and then stored in
            // the registry for the current sequence.
            myFPSSpinControl.setOnValueChangeDelegate(delegate(float newFps) {
                setFPSToCurrentSequence(myMeshAnimator.getName(), myMeshAnimator.getCurrentSequenceName(false), (int)newFps);
                ni.animation.AnimatorRegistry.setFPSToRegistry(myMeshAnimator.getName().String, myMeshAnimator.getCurrentSequenceName(false).String, (int)newFps);
            });

            myMoveToCategoryDropDownList.initialize(ni.animation.AnimatorRegistry.getCategories());
            myMoveToCategoryDropDownList.setSelectedItem(Str.create(ni.animation.AnimatorRegistry.getCategory(myMeshAnimator.getName())));
            // Choosing a category stores it in the registry under the animator's name.
            myMoveToCategoryDropDownList.setOnSelectItemDelegate(delegate {
                ni.animation.AnimatorRegistry.setObjectCategoryToRegistry(myMeshAnimator.getName().String, myMoveToCategoryDropDownList.getSelectedItem().String);
            });

            mySequenceDropDownList.initialize(myMeshAnimator.getSequences());
            
            ni.animation.mesh.MeshAnimator meshAnimator = myMeshAnimator;
            
            if (meshAnimator != null)
            {
                // On a sequence choice, the animator switches sequence and the FPS shown is the
                // registry value or, when that is -1, the sequence's own myFPS truncated to int.
                mySequenceDropDownList.setOnSelectItemDelegate(delegate {
                    myMeshAnimator.setSequence(mySequenceDropDownList.getSelectedItemIndex(), SequenceSwitchType.Normal);
                    
                    int sequenceFps = ni.animation.AnimatorRegistry.getFPSFromRegistry(myMeshAnimator.getName().String, myMeshAnimator.getCurrentSequenceName(true).String);
                    
                    if (sequenceFps == -1)
                    {
                        sequenceFps = (int)meshAnimator.getSequence(myMeshAnimator.getCurrentSequenceName(true)).myFPS;
                    }
                    
                    myFPSSpinControl.setValue(sequenceFps, true);
                });
                mySequenceDropDownList.setSelectedItemIndex(meshAnimator.getCurrentSequenceIndex());
            }
        }
        
        /// <summary>
        /// Saves the registry, including every change made through this panel's delegates.
        /// </summary>
        public override void apply()
        {
            ni.animation.AnimatorRegistry.saveRegistry();
        }
        
        /// <summary>
        /// Sets newFPS on the named sequence for every entity on every layer whose NameComponent
        /// type is the same Str object as currentMeshAnimator; ReferenceEquals compares identity,
        /// not text. Does nothing unless the level object is an EELevelObject, and skips entities
        /// without a MeshAnimationComponent or without an animator.
        /// </summary>
        private void setFPSToCurrentSequence(Str currentMeshAnimator, Str currentSequence, int newFPS)
        {
            EELevelObject levelObject = ni.game.based.LevelObject.getLevelObject() as EELevelObject;

            if (levelObject != null)
            {
                for (int layerIndex = 0; layerIndex < GameSettings.LayersNumber(); layerIndex++)
                {
                    IIndexedCollection<ForwardingEntity> entities = levelObject.getEntities(layerIndex);
                    for (int entityIndex = entities.size() - 1; entityIndex >= 0; entityIndex--)
                    {
                        Entity entity = entities.get(entityIndex);
                        NameComponent nameComponent = entity.GetComponent<NameComponent>(NameComponent.index);
                        
                        if (object.ReferenceEquals(currentMeshAnimator, nameComponent.GameObjectType()) && entity.HasIndex(MeshAnimationComponent.index))
                        {
                            ni.animation.mesh.MeshAnimator meshAnimator = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
                            if (meshAnimator != null)
                            {
                                meshAnimator.setSequenceFPS(currentSequence, newFPS);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets every sequence of the shown animator to 30 FPS in the registry, removes its
        /// category, and saves at once; animators already in the level keep their FPS because
        /// setFPSToCurrentSequence is not called here.
        /// </summary>
        public new void GetWindowWidth()
        {
            ActionList<Str> sequences = myMeshAnimator.getSequences();
            for (int index = 0; index < sequences.size(); index++)
            {
                ni.animation.AnimatorRegistry.setFPSToRegistry(myMeshAnimator.getName().String, sequences.get(index).String, 30);
            }
            
            ni.animation.AnimatorRegistry.removeObjectCategoryFromRegistry(myMeshAnimator.getName().String);
            
            ni.animation.AnimatorRegistry.saveRegistry();
        }
    }
}
