/*
 * Runs an editor for composite mesh animations: a main MeshAnimator holds named parts, and each
 * part also gets an editor entity whose ObjectTransform mirrors the part's local transform.
 * LoadAnimator builds this state from a resource path in one of three ways, AddPart and the Delete
 * key change it, and ClearAll tears it down. Editing works on one active frame: SetFrame and
 * ExportAnimator first call reCreateAllFrames, which copies each part's current transform into key
 * frames of the current sequence or of its camera sub-sequences. Three collections must stay in
 * step: myPartNames sets the z layering order, myParts maps names to entities, and myEntities
 * lists the part entities without the main one. ExportAnimator serializes sequences, key frames
 * and independent parts, and can also write them to a file and register them.
 */
using App;
using Collections;
using EditorEvents;
using EditorWindows;
using Hooks;
using ni.game.based;
using ni.utils.str;
using System;
using System.Collections.Generic;
using System.IO;
using Tweening;
using UnityEngine;

namespace Editor {
    public class CompositeAnimatorEditor : DestroyableHook{

        /// <summary>
        /// Builds the file path that ExportAnimator writes to. For example, name "Hero" gives
        /// "Assets/Resources/Common/Animation/custom/HeroMA.txt".
        /// </summary>
        public static string BuildAnimationPath(String name){
            return "Assets/Resources/Common/Animation/custom/" + name + "MA.txt";
        }

        private MeshAnimatorEditorWindow myMeshAnimatorEditorWindow;
        /// <summary>
        /// Entity that carries myMainMeshAnimator. It is registered in myParts and myPartNames
        /// under "Main" but is not added to myEntities, so the per-part loops skip it.
        /// </summary>
        public ForwardingEntity myMainEntity = null;
        private ni.animation.mesh.MeshAnimator myMainMeshAnimator = null;
        /// <summary>
        /// Editor entities for the parts only. ClearAll, updateTransformState, ClearSelection and
        /// ShowTechPartHighlight walk this list.
        /// </summary>
        private readonly List<ForwardingEntity> myEntities = new List<ForwardingEntity> ();
        private String myCategory = "<No category>";
        /// <summary>
        /// May hold the same entity twice, because AddToSelection does not check for duplicates.
        /// Several members treat exactly one entry as "a single selected part".
        /// </summary>
        private readonly List<ForwardingEntity> mySelectedObjects = new List<ForwardingEntity> ();
        /// <summary>
        /// -1 means no frame is active, and HasActiveFrame treats it that way. SetFrame sets this
        /// index only after reCreateAllFrames has stored the old frame's edits.
        /// </summary>
        private int myActiveFrameIndex = -1;

        /// <summary>
        /// Written as the "base" key on export. LoadAnimator fills it from the file's "base" entry,
        /// or falls back to the loaded path.
        /// </summary>
        public Str nameOfBase = Str.Empty;

        private static readonly Str str_MainPartName = Str.create ("Main");

        /// <summary>
        /// Depth step between neighbouring parts in myPartNames. Both calculatePartZ and
        /// updatePartsZ use it, so a part's z equals its distance from "Main" times this value.
        /// </summary>
        private static readonly float zOffset = 0.0001f;
        /// <summary>
        /// Order defines the layering: names before "Main" get positive z, names after it get
        /// negative z (see updatePartsZ). SortPartNames reorders the list by current z.
        /// </summary>
        private readonly List<Str> myPartNames = new List<Str> ();
        private readonly KeyValueMap<Str, ForwardingEntity> myParts = new KeyValueMap<Str, ForwardingEntity> ();

        public CompositeAnimatorEditor (ni.events.HookHandler hook = null) : base (hook){ 

            // Mouse clicks can clear the selection (see onMouseClickEvent). The unlisten call is
            // handed to the base class's handler list, so the listener is tied to this hook's
            // lifetime.
            var mouseClickListener = GameContext.eventRouter.registerListener<ni.ui.MouseClickEvent> (onMouseClickEvent); 
            addHandler(() => mouseClickListener.unlisten(), null);
        } 
          

        public ni.animation.mesh.MeshAnimator  GetMainMeshAnimator(){
            return myMainMeshAnimator;
        }


        public MeshAnimatorEditorWindow GetEditorWindow(){
            return myMeshAnimatorEditorWindow;
        }

        public void SetEditorWindow(MeshAnimatorEditorWindow __myMeshAnimatorEditorWindow){
            myMeshAnimatorEditorWindow = __myMeshAnimatorEditorWindow;
        }


        public int GetActiveFrameIndex(){
            return myActiveFrameIndex;
        }


        public void SetActiveFrameIndex(int __myActiveFrameIndex){
            myActiveFrameIndex = __myActiveFrameIndex;
        }

        public List<Str> GetPartNames(){
            return myPartNames;
        }

        public bool HasMainEntity(){
            return myMainEntity != null;
        }

        public bool HasActiveFrame (){
            // A frame is active only when an index is set, a window exists, and the window reports
            // that index as a key frame. Without a window, reCreateAllFrames and the
            // ExportAnimator path therefore store nothing.
            if (GetActiveFrameIndex () == -1 || myMeshAnimatorEditorWindow == null) {
                return false;
            }
            return myMeshAnimatorEditorWindow.IsKeyFrame (GetActiveFrameIndex ());
        }

        private float calculatePartZ (){
            // Gives the z for a part appended after the current last name, one zOffset step beyond
            // it. For example, names [A, Main, B] give index 1 and Count 3, so the result is
            // -0.0001 * 2 = -0.0002, which matches what updatePartsZ would give index 2. If "Main"
            // is missing, IndexOf returns -1 and the result is -zOffset * (Count + 1).
            int index = myPartNames.IndexOf (str_MainPartName);
            return -zOffset * (myPartNames.Count - index);
        }

        public Entity GetSelectedOrMainEntity(){
            // Returns the selected part only when exactly one is selected. With none or with
            // several, the main entity is returned.
            if (mySelectedObjects.Count == 1) {
                return mySelectedObjects [0];
            }
            return myMainEntity;
        }

        /// <summary>
        /// Returns whatever myParts.get gives for an unknown name. The name "Main" yields the main
        /// entity.
        /// </summary>
        public ForwardingEntity GetPartEntity (Str name){
            return myParts.get (name);
        }

        public void InsertPartKeyFrames (Str partName,  BaseObject bo,  int frameIndex,  bool copyRenderer = false, bool copyVisibility = false){
            if (myMeshAnimatorEditorWindow == null) return;

            // Each checked item's text is used as a sequence name on the main animator. The key
            // frames are added to every checked sequence, not only the current one.
            List<CheckboxListItem> selectedFrames = myMeshAnimatorEditorWindow.GetPropertiesPanel ().getSelectedFrames ();
            // The key frame contents come from this part's editor entity. The bo argument is not
            // read.
            Entity entity = myParts.get (partName);

            for (int i = 0; i < selectedFrames.Count; i ++){

                ni.animation.mesh.Sequence sequence = myMainMeshAnimator.getSequence (selectedFrames[i].GetItemText ());

                if (sequence.myCameras != null){
                    // Camera sequences get a separate new key frame for each non-null camera slot.
                    // Null slots are skipped.
                    for (int cameraIndex = 0; cameraIndex < sequence.myCameras.size (); cameraIndex ++){
                        if (sequence.myCameras.get(cameraIndex) != null) {
                            ni.animation.mesh.KeyFrame kf = KeyFrameUtils.CreateKeyFrame (partName, entity, frameIndex);

                            // When copyVisibility is set, the key frame is tagged with its
                            // sequence name and camera index before it is added.
                            if (copyVisibility) {
                                kf.mySequence = selectedFrames [i].GetItemText ();
                                kf.myCamera = cameraIndex;
                            }

                            KeyFrameUtils.AddKeyFrame (kf, sequence.myCameras.get (cameraIndex));

                            if (copyRenderer) {
                                // The visibility value for a camera comes from the child item at
                                // the same index under the tree item. This relies on the children
                                // lining up with camera slots.
                                KeyFrameUtils.SetVisible (kf, ((CheckboxListItem) ((TreeListItem) selectedFrames [i]).GetChildren () [cameraIndex]).GetTotalHeight ());
                            }
                        }
                    }
                }else{
                    // A sequence without cameras gets one key frame, and the value comes from the
                    // checked item itself.
                    ni.animation.mesh.KeyFrame kf = KeyFrameUtils.CreateKeyFrame (partName, entity, frameIndex);
                    KeyFrameUtils.AddKeyFrame (kf, sequence);
                    if (copyRenderer){
                        KeyFrameUtils.SetVisible (kf, selectedFrames[i].GetTotalHeight ());
                    }
                }
            }
        }

        public void SetFrameOnParts (int frameIndex){
            // Does nothing until an animator is loaded.
            if (myMainMeshAnimator != null) {
                bool isSequenceSelected = false;
                if (myMeshAnimatorEditorWindow != null) {
                    isSequenceSelected = myMeshAnimatorEditorWindow.GetPropertiesPanel ().isSequenceSelected;
                }


                ni.animation.mesh.Sequence tmpSequence = myMainMeshAnimator.getSequence (myMainMeshAnimator.getCurrentSequenceName ());
                // Without camera slots, or when the properties panel has no sequence selected,
                // only the current sequence gets key frames, with camera -1. Otherwise every
                // non-null camera sub-sequence of the current sequence gets a set.
                if (tmpSequence.myCameras == null || !isSequenceSelected) {
                    setCurrentFrameForCamera (frameIndex, myMainMeshAnimator.getCurrentSequence (), -1);
                } else {
                    for (int j = 0; j < tmpSequence.myCameras.size (); j++) {
                        if (tmpSequence.myCameras.get (j) != null) {
                            setCurrentFrameForCamera (frameIndex, tmpSequence.myCameras.get (j), j);
                        }
                    }
                }
            }
        }

        private void setCurrentFrameForCamera (int frameIndex,  ni.animation.mesh.Sequence sequence,  int cameraIndex = -1){
            // Adds one key frame per part of the main animator, each built from that part's editor
            // entity at frameIndex.
            List<ni.animation.mesh.SequencePart> parts = myMainMeshAnimator.getParts ();
            for (int index = 0; index < parts.Count; index ++){
                Str partName = parts [index].mySequenceName;
                ni.animation.mesh.KeyFrame kf = KeyFrameUtils.CreateKeyFrame (partName, myParts.get (partName), frameIndex);
                // A key frame is tagged with the camera only if the part is itself a MeshAnimator
                // whose current sequence has a non-null slot at that index. Otherwise the tag
                // keeps whatever CreateKeyFrame set.
                if (cameraIndex != -1){
                    ni.animation.mesh.MeshAnimator meshAnimator = parts[index].mySequencePart as ni.animation.mesh.MeshAnimator;
                    if (meshAnimator != null) {
                        ni.animation.mesh.Sequence tmpSeq = meshAnimator.getSequence (meshAnimator.getCurrentSequenceName ());
                        if (tmpSeq.myCameras != null && tmpSeq.myCameras.get (cameraIndex) != null) {
                            kf.myCamera = cameraIndex;
                        } 
                    }
                }

                KeyFrameUtils.AddKeyFrame (kf, sequence);
            }
        }
    
        private void reCreateAllFrames (){
            // Runs only with an active key frame, so calls without a window or with index -1 leave
            // the key frames untouched.
            if (!HasActiveFrame()){
                return;
            }

            bool isSequenceSelected = false;
            if (myMeshAnimatorEditorWindow != null) {
                isSequenceSelected = myMeshAnimatorEditorWindow.GetPropertiesPanel ().isSequenceSelected;
            }

            // Pulls each part's current local transform into its ObjectTransform first, so the key
            // frames filled below see the latest pose.
            updateTransformState ();
                 
            List<ni.animation.mesh.SequencePart> parts = myMainMeshAnimator.getParts ();
            ni.animation.mesh.Sequence tmpSequence = myMainMeshAnimator.getSequence (myMainMeshAnimator.getCurrentSequenceName ());
            // Outside per-camera mode, a camera sequence is narrowed to the animator's current
            // camera slot. If that slot is null, the whole sequence is used. In per-camera mode,
            // every non-null slot is rewritten.
            if (tmpSequence.myCameras == null || !isSequenceSelected) {
                if (tmpSequence.myCameras != null) {
                    int cameraIndex = myMainMeshAnimator.getCameraIndex ();
                    if (tmpSequence.myCameras.get (cameraIndex) != null) {
                        tmpSequence = tmpSequence.myCameras.get (cameraIndex);
                    }

                }
                reCreateAllFramesForCamera (parts, tmpSequence);
            } else {
                for (int cameraIndex = 0; cameraIndex < tmpSequence.myCameras.size (); cameraIndex ++){
                    if (tmpSequence.myCameras.get (cameraIndex) != null) {
                        reCreateAllFramesForCamera (parts, tmpSequence.myCameras.get (cameraIndex), cameraIndex);
                    }
                }
            }
        }


        private void reCreateAllFramesForCamera (List<ni.animation.mesh.SequencePart> parts,  ni.animation.mesh.Sequence sequence,  int cameraIndex = -1){

            // Scratch list reused for every part and cleared at the end of each pass.
            ActionList<ni.animation.mesh.KeyFrame> tmpFrames = new ActionList<ni.animation.mesh.KeyFrame> (8);
            ni.animation.mesh.KeyFrame kf = null;
            for (int index = 0; index < parts.Count; index ++){
                Str partName = parts [index].mySequenceName;
                // The part's name doubles as the key-frame lookup name, so partName and seqName
                // hold the same value.
                Str seqName = parts [index].mySequenceName;

                // Collects this part's existing key frames at the active frame into tmpFrames.
                sequence.loadKeyFrames (GetActiveFrameIndex (), seqName, tmpFrames);
                // With no key frame yet, a new one is appended, and the key-frame list is created
                // on first use. Otherwise each existing key frame loses its tween parameters and
                // is refilled from the part's current state.
                if (tmpFrames.isEmpty ()) {
                    kf = KeyFrameUtils.CreateKeyFrame (partName, myParts.get (partName), GetActiveFrameIndex ());
                    if (sequence.myKeyFrames == null) {
                        sequence.myKeyFrames = new ActionList<ni.animation.mesh.KeyFrame> (8);
                    }
                    sequence.myKeyFrames.add (kf);
                } else {
                    for (int j = 0; j < tmpFrames.size (); j++) {
                        kf = tmpFrames.get (j);
                        kf.clearTweenParameters ();
                        KeyFrameUtils.FillKeyFrame (kf, partName, myParts.get (partName), GetActiveFrameIndex ());
                    }
                }
              
                if (cameraIndex != -1) {
                    ni.animation.mesh.MeshAnimator meshAnimator = parts [index].mySequencePart as ni.animation.mesh.MeshAnimator;
                    if (meshAnimator != null) {
                        ni.animation.mesh.Sequence tmpSeq = meshAnimator.getSequence (meshAnimator.getCurrentSequenceName ());
                        // kf is the last key frame created or refilled, and it carries over from
                        // earlier parts. The null check only matters before the first assignment.
                        if (tmpSeq.myCameras != null && kf != null && tmpSeq.myCameras.get (cameraIndex) != null) {
                            kf.myCamera = cameraIndex;
                        }
                    }
                }
                

                // Runs after each part so the sequence picks up the changed key frames. The clear
                // below keeps one part's frames out of the next part's pass.
                myMainMeshAnimator._resetKeyFrames (sequence);
                tmpFrames.clear ();
            }
        }

        private void checkSequences (List<ni.animation.mesh.SequencePart> parts){
            // Fills in only the key-frame lists that are still null: each part gets one frame-0
            // key frame tagged with the sequence name. Sequences or slots that already have a list
            // stay as they are.
            ActionList<Str> sequences = myMainMeshAnimator.getSequences ();
            for (int i = 0; i < sequences.size (); i++) {
                ni.animation.mesh.Sequence seq = myMainMeshAnimator.getSequence (sequences.get(i));
                if (seq.myCameras != null) {
                    for (int c = 0; c < seq.myCameras.size (); c ++){
                        if (seq.myCameras.get(c) != null && seq.myCameras.get(c).myKeyFrames == null){
                            for (int index = 0; index < parts.Count; index ++){
                                // In camera sequences, the camera tag is the slot index c, for
                                // each slot whose list is null.
                                ni.animation.mesh.KeyFrame kf = KeyFrameUtils.CreateKeyFrame (parts [index].mySequenceName, myParts.get (parts [index].mySequenceName), 0);
                                kf.mySequence = sequences.get (i);
                                kf.myCamera = c;
                                KeyFrameUtils.AddKeyFrame (kf, seq.myCameras.get (c));
                            }
                        }
                    }
                }else if (seq.myKeyFrames == null) {
                    for (int index = 0; index < parts.Count; index ++){
                        ni.animation.mesh.KeyFrame kf = KeyFrameUtils.CreateKeyFrame (parts [index].mySequenceName, myParts.get (parts [index].mySequenceName), 0);
                        kf.mySequence = sequences.get (i);
                        // Sequences without cameras get the fixed camera value written here
                        // instead.
                        kf.myCamera = 6;

                        KeyFrameUtils.AddKeyFrame (kf, seq);
                    }
                }
            }
        }

        public void RemoveKeyFramesAt (int frame){
            if (myMainMeshAnimator != null) {
                // Affects only the current sequence, not camera slots or other sequences.
                myMainMeshAnimator.getCurrentSequence ().removeKeyFrames (frame);
            }
        
        }


        private  ForwardingEntity loadMainAsMeshAnimator (Str path){
            // Creates the main entity. It also sets myMainMeshAnimator as a side effect, which
            // every later step of LoadAnimator relies on.
            ForwardingEntity entity = ni.utils.EntityUtils.createEntityWithCommonComponents (null);
            MeshAnimationComponent baseComponent = entity.GetComponent<MeshAnimationComponent> (GameContext.entityEngine.getComponentKey<MeshAnimationComponent> ());
            baseComponent.setAnimator((ni.animation.mesh.MeshAnimator) ni.animation.AnimatorRegistry.createFromResource (path, true, false, false));
            RendererComponent renderComp = entity.GetComponent<RendererComponent>(GameContext.entityEngine.getComponentKey<RendererComponent>());
            // The entity renders through the animator's own renderer holder, so the two share one
            // holder.
            renderComp.rendererHolder = baseComponent.Animator().rendererHolder;

            myMainMeshAnimator = baseComponent.Animator();

            // Marks the animator as composite, then switches it to its default sequence so a
            // current sequence exists for the later frame and key-frame calls.
            myMainMeshAnimator._sys_setComposite (true);
            myMainMeshAnimator.setSequence (myMainMeshAnimator.getDefaultSequence(), ni.animation.mesh.SequenceSwitchType.Normal);

            ObjectTransform transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            // Binds the ObjectTransform to the animator, which is how updatePartsZ and compareByZ
            // later reach the main animator through myParts.
            transform.SetBaseObject (myMainMeshAnimator);

    
            GameContext.entityEngine.addEntity(entity);

            return entity;
        }


        public  Entity AddPart (Str path, Str partName, ni.game.based.PartTypeEnum type, bool autoPositionize = true){
            // Returns null without a loaded main entity.
            if (myMainEntity != null) {
                ForwardingEntity entity = ni.utils.EntityUtils.createEntityWithCommonComponents (null);

                ObjectTransform transform = entity.GetComponent<ObjectTransform> (ObjectTransform.index);
                MeshAnimationComponent baseComponent = entity.GetComponent<MeshAnimationComponent> (GameContext.entityEngine.getComponentKey<MeshAnimationComponent> ());

                // Turns off the part's own animation update. Frames are then driven through the
                // main animator.
                baseComponent.AutoUpdate = false;
                baseComponent.setAnimator((ni.animation.mesh.MeshAnimator) ni.animation.AnimatorRegistry.createFromResource (path, true, false, false));

                entity.GetComponent<RendererComponent> (GameContext.entityEngine.getComponentKey<RendererComponent> ()).rendererHolder = baseComponent.Animator().rendererHolder;

                transform.SetBaseObject (baseComponent.Animator());
                transform.AutoUpdate = true;

                ni.animation.mesh.MeshAnimator part = baseComponent.Animator();

                GameContext.entityEngine.addEntity (entity);

                if (myMeshAnimatorEditorWindow != null) {
                    // A collider is added only when an editor window is present.
                    part.addCollider (null);
                }
                part.setSequence (part.getDefaultSequence (), ni.animation.mesh.SequenceSwitchType.Normal);

                String s = partName.String;

                // Makes the name unique among the main animator's parts by appending a counter.
                // For example, "Arm" taken gives "Arm0", and if that is taken too, "Arm1".
                int suffix = 0;
                while (myMainMeshAnimator.getPart (Str.create (s)) != null) {
                    s = partName.String + (suffix++);
                }

                partName =  Str.create(s);

                entity.GetComponent<NameComponent> (NameComponent.index).SetNameComponentData(partName);

                Vector3 newPosition = Vector3.zero;

                // Places the part under the mouse, with z from calculatePartZ so it sits one depth
                // step in front of the last part. Without auto-placement it goes to the origin
                // with z 0.
                if (autoPositionize) {
                    Vector3 mousePoint = ni.ui.WindowManager.getMousePoint ();
                    mousePoint = GameContext.getCamera ().ScreenToWorldPoint (mousePoint);
                    newPosition = new Vector3 (mousePoint.x, mousePoint.y, calculatePartZ ());
                }
                transform.SetPosition (newPosition);

                // The part is added to the main animator first, then recorded in the three editor
                // collections under the final unique name.
                myMainMeshAnimator.addPart (partName, part, newPosition, type, true);

                setPartEntity (entity, true);

                myEntities.Add (entity);

                myPartNames.Add (partName);
                myParts.set (partName, entity);

                return entity;
            }
            return null;
        }

        private void fillFromPart (ni.animation.mesh.SequencePart parts){
            ForwardingEntity entity = ni.utils.EntityUtils.createEntityWithCommonComponents (null);
            // The animation component gets the part's animator only when the part is a
            // MeshAnimator or a subclass of it. Other parts get an entity with renderer and
            // transform only.
            if ((parts.mySequencePart.GetType().IsSubclassOf(typeof (ni.animation.mesh.MeshAnimator))) ||
                (parts.mySequencePart.GetType() == typeof(ni.animation.mesh.MeshAnimator))){

                MeshAnimationComponent baseComponent = entity.GetComponent<MeshAnimationComponent> (GameContext.entityEngine.getComponentKey<MeshAnimationComponent> ());
                baseComponent.AutoUpdate = false;
                baseComponent.setAnimator(parts.mySequencePart as ni.animation.mesh.MeshAnimator);
            }

            entity.GetComponent<RendererComponent> (GameContext.entityEngine.getComponentKey<RendererComponent> ()).rendererHolder = parts.mySequencePart.rendererHolder;

            // Tech parts get a different alpha and a shader refresh, so they look different from
            // normal parts.
            if (ni.game.based.BaseObject.isTechPartType (parts.mySequencePart.PartType)) {
                parts.mySequencePart.rendererHolder.setAlpha (100f);
                parts.mySequencePart.rendererHolder.updateShader ();
            }

            entity.GetComponent<NameComponent> (NameComponent.index).SetNameComponentData (parts.mySequenceName);

            ObjectTransform transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            transform.SetBaseObject (parts.mySequencePart);
            // Copies the part's local pose into the ObjectTransform. The angles are normalized and
            // the scale keeps only x and y.
            transform.SetPosition (parts.mySequencePart.transform.localPosition);

            Vector3 scale = parts.mySequencePart.transform.localScale;
            transform.SetXYAngle (ObjectTransform.NormalizeAngle (parts.mySequencePart.transform.localEulerAngles.z));
            transform.SetXZAngle (ObjectTransform.NormalizeAngle (parts.mySequencePart.transform.localEulerAngles.y));
            transform.SetScale (scale.x, scale.y);


            // The transform stays with AutoUpdate off, as for every unselected part, until
            // AddToSelection turns it on.
            transform.AutoUpdate = false;

            GameContext.entityEngine.addEntity (entity);
            myEntities.Add (entity);

            // Appends the part in the animator's part order, after "Main", which LoadAnimator
            // registers first.
            myPartNames.Add (parts.mySequenceName);
            myParts.set (parts.mySequenceName, entity);

            setPartEntity (entity, true);
        }


        private void setPartEntity (ForwardingEntity parts,  bool updateInMeshAnimatorEditorWindow = true){
        
        }


        public void SelectSinglePart (ForwardingEntity entity){
            // Clears without an event and adds with one, so listeners get a single selection
            // change.
            ClearSelection (false);
            AddToSelection (entity, true);
        }

        public void AddToSelection (ForwardingEntity entity,  bool onSelectionChangedEvent = true){
            mySelectedObjects.Add (entity);
            SpotEditorUtils.SetSelectorVisible (entity, true, null);

            ObjectTransform transform = entity.GetComponent<ObjectTransform> (ObjectTransform.index);
            // Refreshes the ObjectTransform from the part's actual pose before AutoUpdate goes on,
            // so the transform starts from the current state and not from values stored earlier.
            transform.SetPosition (transform.GetBaseObject ().transform.localPosition);

            Vector3 scale = transform.GetBaseObject ().transform.localScale;
            transform.SetXYAngle (ObjectTransform.NormalizeAngle (transform.GetBaseObject ().transform.localEulerAngles.z));
            transform.SetXZAngle (ObjectTransform.NormalizeAngle (transform.GetBaseObject ().transform.localEulerAngles.y));
            transform.SetScale (scale.x, scale.y);

            transform.AutoUpdate = true;

            if (onSelectionChangedEvent) {
                NotifySelectionChanged ();
            }
        }

        public void RemoveFromSelection (ForwardingEntity entity,  bool onSelectionChangedEvent = true){
            SpotEditorUtils.SetSelectorVisible (entity, false, null);
            // List.Remove drops only the first match. AutoUpdate is then turned off for the
            // entity.
            mySelectedObjects.Remove (entity);

            ObjectTransform transform = entity.GetComponent<ObjectTransform> (ObjectTransform.index);
            transform.AutoUpdate = false;

            if (onSelectionChangedEvent) {
                NotifySelectionChanged ();
            }
        }

        public void ClearSelection (bool onSelectionChangedEvent = true){
            for (int i = 0; i < mySelectedObjects.Count; i++) {
                ForwardingEntity e = mySelectedObjects [i];
                SpotEditorUtils.SetSelectorVisible (e, false, null);

                ObjectTransform transform = e.GetComponent<ObjectTransform> (ObjectTransform.index);
                // Turns off AutoUpdate for the selected entities, then for every part entity.
                // After this call, no part transform is left with AutoUpdate on.
                transform.AutoUpdate = false;
            }
            mySelectedObjects.Clear ();

            for (int i = 0; i < myEntities.Count; i++) {
                ObjectTransform transform = myEntities [i].GetComponent<ObjectTransform> (ObjectTransform.index);
                transform.AutoUpdate = false;
            }

            if (onSelectionChangedEvent) {
                NotifySelectionChanged ();
            }
        }

        public void updatePartsZ (){
            // Clears the selection (with an event) before moving the parts.
            ClearSelection (true);

            // Expects "Main" in myPartNames, which LoadAnimator adds in each of its branches.
            // Example for [A, B, Main, C]: A gets z 0.0002, B gets 0.0001, Main gets 0 and C gets
            // -0.0001, keeping each part's x and y.
            int mainIndex = myPartNames.IndexOf (str_MainPartName);
            myMainMeshAnimator.transform.localPosition = new Vector3 (myMainMeshAnimator.transform.localPosition.x,
                myMainMeshAnimator.transform.localPosition.y, 0.0f);

            for (int index = mainIndex - 1; index >= 0; index --){
                ForwardingEntity part = myParts.get (myPartNames [index]);
                BaseObject bo = part.GetComponent<ObjectTransform> (ObjectTransform.index).GetBaseObject ();

                Vector3 tmpPosition = new Vector3 (bo.transform.localPosition.x, bo.transform.localPosition.y, zOffset * (mainIndex - index));
                bo.transform.localPosition = tmpPosition;
            }
            // This loop starts at mainIndex, so it also writes z = 0 to the main animator through
            // its "Main" entry.
            for (int index = mainIndex; index < myPartNames.Count; index ++){
                ForwardingEntity part = myParts.get (myPartNames [index]);
                BaseObject bo = part.GetComponent<ObjectTransform> (ObjectTransform.index).GetBaseObject ();

                Vector3 tmpVector = new Vector3 (bo.transform.localPosition.x, bo.transform.localPosition.y, -zOffset * (index - mainIndex));
                bo.transform.localPosition = tmpVector;
            }
        }

        public void SortPartNames (){
            // Orders names by descending z (see compareByZ), which matches the layout updatePartsZ
            // produces.
            myPartNames.Sort (compareByZ);
        }
    
        public void HandleKeyDown (ni.ui.KeyDownEvent e){
            switch (e.myKeyCode){
            
            case KeyCode.S:
                // Ctrl+S exports under the name in the main panel's input field and registers the
                // result. The key still goes on to the per-part handler below.
                if (GameContext.windowManager.isAnyControlPressed ()){

                    ExportAnimator (ni.utils.str.Str.create (myMeshAnimatorEditorWindow.myMainPanel.myNewObjectNameInputField.getText ()), myCategory, true);
                }
                break;
            }

            onKeyDownEventForAnimation (e);
        }

        private void onKeyDownEventForAnimation (ni.ui.KeyDownEvent e){
            // Keys are ignored while text is being typed.
            if (GameContext.TEXT_INPUT_MODE)
                return;

            // Works on a copy because the Delete key removes entities from mySelectedObjects
            // during the loop.
            List<ForwardingEntity> selected = new List<ForwardingEntity> (mySelectedObjects);
            for (int i=selected.Count - 1; i>=0; i--){
                ForwardingEntity entity = selected [i];
                onKeyDownEventForAnimation (e, entity);
            }

        }

        private void onKeyDownEventForAnimation (ni.ui.KeyDownEvent __e,  ForwardingEntity entity){
            switch (__e.myKeyCode){
            case KeyCode.UpArrow:
                // Arrow keys nudge each selected part by 0.01, or by 0.1 with Shift, then refresh
                // the window's transform fields.
                setTransformByKeyboard (entity, GameContext.windowManager.isAnyShiftPressed (), 0f, 0.01f);
                myMeshAnimatorEditorWindow.updateTransformProperty ();
                break;
            case KeyCode.DownArrow:
                setTransformByKeyboard (entity, GameContext.windowManager.isAnyShiftPressed (), 0f, -0.01f);
                myMeshAnimatorEditorWindow.updateTransformProperty ();
                break;
            case KeyCode.LeftArrow:
                setTransformByKeyboard (entity, GameContext.windowManager.isAnyShiftPressed (), -0.01f, 0f);
                myMeshAnimatorEditorWindow.updateTransformProperty ();
                break;
            case KeyCode.RightArrow:
                setTransformByKeyboard (entity, GameContext.windowManager.isAnyShiftPressed (), 0.01f, 0f);
                myMeshAnimatorEditorWindow.updateTransformProperty ();
                break;
            case KeyCode.Delete:
                if (entity.isAlive ()) {
                    // Passes true for the event only when this is the last selected entity,
                    // because the count is read before removal.
                    RemoveFromSelection (entity, (mySelectedObjects.Count) == 1);

                    ObjectTransform transform = entity.GetComponent<ObjectTransform> (ObjectTransform.index);

                    // The part's object is destroyed and removed from the main animator. The name
                    // is read before the entity is removed, and it is then used to drop the part
                    // from myPartNames and myParts.
                    transform.GetBaseObject ().destroy ();

                    myMainMeshAnimator.removePart (transform.GetBaseObject ());
                    Str partName = entity.GetComponent<NameComponent> (NameComponent.index).NameComponentData;

                    GameContext.entityEngine.removeEntity (entity);

                    myEntities.Remove (entity);
                    myPartNames.Remove (partName);
                    myParts.remove (partName);

                    // Re-spaces the z of the remaining parts so no gap is left in the layering.
                    updatePartsZ ();

                    GameContext.eventRouter.fireEvent<RefreshRequestEvent> (new RefreshRequestEvent ());

                    NotifySelectionChanged ();
                }
                break;
            }

        }

        private void setTransformByKeyboard (Entity entity,  bool shift,  float x,  float y){
            if (shift) {
                // Shift scales the step by 10. For example, 0.01 becomes 0.1.
                x *= 10f;
                y *= 10f;
            }

            ObjectTransform transform = entity.GetComponent<ObjectTransform> (ObjectTransform.index);
            // AutoUpdate is on only while x and y are changed, and it ends off whatever it was
            // before.
            transform.AutoUpdate = true;
            transform.x += x;
            transform.y += y;
            transform.AutoUpdate = false;
        }

        public void ShowTechPartHighlight (bool unblock){
            for (int i = 0; i < myEntities.Count; i++) {
                ForwardingEntity e = myEntities [i];
                ObjectTransform transform = e.GetComponent<ObjectTransform> (ObjectTransform.index);
                RendererComponent r = e.GetComponent<RendererComponent> (RendererComponent.index);

                if (ni.game.based.BaseObject.isTechPartType (transform.GetBaseObject ().PartType)) {
                    // Tech parts get alpha 0.5 when unblocked and 0.1 otherwise, then a shader
                    // refresh. Other parts are not changed.
                    if (unblock) {
                        r.rendererHolder.setAlpha (0.5f);
                    } else {
                        r.rendererHolder.setAlpha (0.1f);
                    }
                    r.rendererHolder.updateShader ();
                    setPartEntity (myEntities [i], unblock);
                }
            }
        }

        public void NotifySelectionChanged (){
        }

        public void ClearAll(){
            // Destroys the objects and entities of the parts that are still alive. The main entity
            // is not in myEntities, so it is handled after the collections are cleared.
            for (int i = 0; i < myEntities.Count; i++) {
                ForwardingEntity ent = myEntities [i];
                if (ent.isAlive ()) {
                    ObjectTransform transform = ent.GetComponent<ObjectTransform> (ObjectTransform.index);
                    if (transform.GetBaseObject () != null) {
                        transform.GetBaseObject ().destroy ();
                    }
                    GameContext.entityEngine.removeEntity (ent);
                }
            }

            mySelectedObjects.Clear ();
            myEntities.Clear ();
            myPartNames.Clear ();
            myParts.clear ();
            // The main entity is removed only when EntityUtils reports it valid. The main animator
            // is destroyed separately, and both fields are reset to null.
            if (ni.utils.EntityUtils.isEntityValid (myMainEntity)) {
                GameContext.entityEngine.removeEntity (myMainEntity);
                myMainEntity = null;
            }

            if (myMainMeshAnimator != null) {
                myMainMeshAnimator.destroy ();
                myMainMeshAnimator = null;
            }
        }

        public void LoadAnimator(Str mainAnimatorPath){
            // A reload first tears down the previous animator and empties the window's sequence
            // list.
            if (HasMainEntity ()) {
                ClearAll ();
                if (myMeshAnimatorEditorWindow != null) {
                    myMeshAnimatorEditorWindow.GetPropertiesPanel ().ClearSequenceList ();
                }
            }

            ni.serialization.JsonSerializer json = ni.animation.AnimatorRegistry.getJson (mainAnimatorPath);

            // Without JSON for the path, an empty composite is created from the "_sys_" resource
            // and registered as "Main", with no parts.
            if (json == null){
                myMainEntity = loadMainAsMeshAnimator (Str.create ("_sys_"));
                
                myMainEntity.GetComponent<NameComponent>(NameComponent.index).SetNameComponentData(str_MainPartName);

                myPartNames.Add (str_MainPartName);
                myParts.set (str_MainPartName, myMainEntity);
            }else if (json.getBool("composite", false)){

                // For a composite file, the base name comes from its "base" entry. If getStr
                // returns the Str.Empty instance, the path itself is used.
                nameOfBase = json.getStr ("base");
                if (ReferenceEquals (nameOfBase, Str.Empty)) {
                    nameOfBase = mainAnimatorPath;
                }

                myMainEntity = loadMainAsMeshAnimator (mainAnimatorPath);
                myCategory = ni.animation.AnimatorRegistry.getCategory (mainAnimatorPath);

                myMainEntity.GetComponent<NameComponent>(NameComponent.index).SetNameComponentData(str_MainPartName);

                myPartNames.Add (str_MainPartName);
                myParts.set (str_MainPartName, myMainEntity);

                List<ni.animation.mesh.SequencePart> parts = myMainMeshAnimator.getParts ();

                // Only independent parts get editor entities. Other parts stay inside the main
                // animator without their own entity.
                foreach (ni.animation.mesh.SequencePart p in parts) {
                    if (p.myIndependent) {
                        fillFromPart (p);
                    }
                }

                // Gives every sequence that has no key frames a frame-0 key frame for each part.
                checkSequences (parts);
            } else {
                // A plain animator is wrapped: an empty "_sys_" main is created and the loaded
                // animator becomes its only part, named after its path.
                Debug.Log ("create empty object with name: " + mainAnimatorPath + " and add as part object with name: " + mainAnimatorPath + "\n"); 
                myMainEntity = loadMainAsMeshAnimator (ni.utils.str.Str.create ("_sys_"));


                nameOfBase = mainAnimatorPath;
                myCategory = ni.animation.AnimatorRegistry.getCategory (mainAnimatorPath);
                myMainEntity.GetComponent<NameComponent>(NameComponent.index).SetNameComponentData(str_MainPartName);

                myPartNames.Add (str_MainPartName);
                myParts.set (str_MainPartName, myMainEntity);

                setPartEntity (myMainEntity, true);

                // Passes false for auto-placement, so the part sits at the origin and
                // calculatePartZ is not used.
                Entity newEntity = AddPart (mainAnimatorPath, mainAnimatorPath, ni.game.based.PartTypeEnum.normal, false);
                MeshAnimationComponent cmp = newEntity.GetComponent<MeshAnimationComponent> (MeshAnimationComponent.index);
                cmp.Animator().setSequence (cmp.Animator().getDefaultSequence(), ni.animation.mesh.SequenceSwitchType.Normal);

                // Builds the main animator's sequences from the part's sequences (see
                // migrateProperty) before switching the main to its default sequence.
                migrateProperty (myMainMeshAnimator, cmp.Animator());
                myMainMeshAnimator.setSequence (myMainMeshAnimator.getDefaultSequence(), ni.animation.mesh.SequenceSwitchType.Normal);

                checkSequences (myMainMeshAnimator.getParts());
            }

            ObjectTransform t = myMainEntity.GetComponent<ObjectTransform> (ObjectTransform.index);
            // The main entity is placed at x and y zero in every branch.
            t.x = 0;
            t.y = 0;
    
            if (myMeshAnimatorEditorWindow != null) {
                myMeshAnimatorEditorWindow.LoadEditedObject ();

                // Each child is set up against the main animator and drawn with blue gizmos before
                // the layout pass.
                myMainMeshAnimator.forEachChildren<ni.game.based.BaseObject> ((child) => adjustPart (child), false);
                myMainMeshAnimator.layout ();

                // Starts editing at frame 0. SetFrame also stores the key frames and pauses
                // playback.
                SetFrame (0);

                NotifySelectionChanged ();    
                ShowTechPartHighlight (LevelEditorConfig.GetBool("TechPartActive", true));
            }else{
                updateTransformState ();
                reCreateAllFrames ();
            }
        }

        /// <summary>
        /// Replaces the target's idle0 sequence with one placeholder sequence per source sequence.
        /// Each placeholder has one empty frame at 30 FPS and copies the source's original, flipped
        /// and copy-camera flags. It also records the source frame count, so a 12-frame "walk"
        /// becomes a one-frame "walk" with myFramesCountForComposite = 12.
        /// </summary>
        private static void migrateProperty (ni.animation.mesh.MeshAnimator to,  ni.animation.mesh.MeshAnimator from){
            to._sys_removeSequence (ni.game.logic.SystemStrings.str_idle0);

            ActionList<ni.utils.str.Str> fromSequences = from.getSequences ();
            for (int i = 0; i < fromSequences.size (); i++) {
                ni.utils.str.Str seqName = fromSequences.get (i);
                ni.animation.mesh.Sequence fromSequence = from.getSequence (seqName);
                if (fromSequence.myCameras != null) {
                    ni.animation.mesh.Sequence sequence = new ni.animation.mesh.Sequence ();

                    // Camera sequences get an eight-slot list. Only slots that are non-null in the
                    // source are filled, with the same per-slot placeholder.
                    sequence.myCameras = new ActionList<ni.animation.mesh.Sequence> (8);

                    for (int j = 0; j < fromSequence.myCameras.size (); j++) {
                        if (fromSequence.myCameras.get (j) != null) {

                            sequence.myCameras.set (j, new ni.animation.mesh.Sequence ());

                            sequence.myCameras.get (j).isOriginalSequence = fromSequence.myCameras.get (j).isOriginalSequence;
                            sequence.myCameras.get (j).isFlippedSequence = fromSequence.myCameras.get (j).isFlippedSequence;
                            sequence.myCameras.get (j).myCopyCamera = fromSequence.myCameras.get (j).myCopyCamera;
                            sequence.myCameras.get (j).myFPS = 30.0f;
                            sequence.myCameras.get (j).myFrames = new ni.animation.mesh.Frame[1];
                            ni.animation.mesh.Frame f = new ni.animation.mesh.Frame ();
                            sequence.myCameras.get (j).myFrames [0] = f;

                            if (fromSequence.myCameras.get (j).myFrames != null) {
                                sequence.myCameras.get (j).myFramesCountForComposite = fromSequence.myCameras.get (j).myFrames.Length;
                            }
                        }
                    }

                    to._sys_addSequence (seqName, sequence);

                } else {
                    ni.animation.mesh.Sequence sequence = new ni.animation.mesh.Sequence ();
                    sequence.isOriginalSequence = fromSequence.isOriginalSequence;
                    sequence.isFlippedSequence = fromSequence.isFlippedSequence;
                    sequence.myCopyCamera = fromSequence.myCopyCamera;
                    sequence.myFPS = 30.0f;
                    sequence.myFrames = new ni.animation.mesh.Frame[1];
                    ni.animation.mesh.Frame f = new ni.animation.mesh.Frame ();
                    sequence.myFrames [0] = f;

                    if (fromSequence.myFrames != null) {
                        sequence.myFramesCountForComposite = fromSequence.myFrames.Length;
                    }

                    to._sys_addSequence (seqName, sequence);
                }
            }
        }

        private void serializeKeyFramesFromSequence (ni.animation.AnimatorObjectSerializer obj,  ni.animation.mesh.Sequence seq,  string seqPath){
            // Null camera slots end the recursion without writing anything.
            if (seq == null){
                return;
            }
            if (seq.myCameras != null){
                // Each camera slot is written as its own sequence, at path "<name>/<slot index>".
                // For example, slot 2 of "walk" becomes "walk/2".
                for (int i = 0; i < seq.myCameras.size (); i ++){
                    serializeKeyFramesFromSequence (obj, seq.myCameras.get (i), seqPath + "/" + i);
                }
                return;
            }

            ni.animation.AnimatorSequenceSerializer seqSer = new ni.animation.AnimatorSequenceSerializer (obj, seqPath, 30);
            obj.addSequence (seqSer);
            // The composite frame count is the largest of the sequence's own count and each part's
            // count for the same path. A part with no count uses its frame length. For example,
            // own 12, part A with count 0 and 20 frames, and part B with count 15 give 20.
            if (seq.myFramesCountForComposite > 0){

                ni.utils.str.Str seqName = Str.create (seqPath);
                int maxFrames = seq.myFramesCountForComposite;
                List<ni.animation.mesh.SequencePart> parts = myMainMeshAnimator.getParts ();
                for (int i = 0; i < parts.Count; i ++){
                    // The cast requires every part to be a MeshAnimator, or an
                    // InvalidCastException is thrown.
                    ni.animation.mesh.MeshAnimator part = (ni.animation.mesh.MeshAnimator) parts [i].mySequencePart;
                    if (part.getSequence (seqName) != null){
                        ni.animation.mesh.Sequence tmpSeq = part.getSequence (seqName);
                        if (tmpSeq.myFramesCountForComposite > 0){
                            maxFrames = (maxFrames > tmpSeq.myFramesCountForComposite) ? maxFrames : tmpSeq.myFramesCountForComposite;
                        }else{
                            maxFrames = (maxFrames > tmpSeq.myFrames.Length) ? maxFrames : tmpSeq.myFrames.Length;
                        }
                    }
                }
                seqSer.setCompositeFrameCount (maxFrames);
            }
            ni.animation.AnimatorFrameSerializer frameSer = new ni.animation.AnimatorFrameSerializer ();
            seqSer.addFrame (frameSer);
            seqSer.isOriginalSequence = seq.isOriginalSequence;
            seqSer.isFlippedSequence = seq.isFlippedSequence;
            seqSer.CopyCamera = seq.myCopyCamera;
            if (seq.myKeyFrames != null && seq.myKeyFrames.size () > 0){
                    
                ni.serialization.JsonSerializer.Array keyframes = seqSer.Serializer.addArray ("keyframes", null);
                for (int j = 0; j < seq.myKeyFrames.size (); j ++){
                    ni.serialization.JsonSerializer item = keyframes.addItem ();

                    ni.animation.mesh.KeyFrame kf = seq.myKeyFrames.get (j); 

                    // Resolves the key frame's part from the main animator before it is
                    // serialized.
                    kf.myPart = kf.getPart (myMainMeshAnimator);

                    kf.serialize (item);
                }
            }
        }

        public ni.animation.AnimatorObjectSerializer ExportAnimator (ni.utils.str.Str name,  string category = null,  bool addToRegistry = true){
            // Stores the active frame's current transforms into key frames before anything is
            // written.
            reCreateAllFrames ();
            if (myMainEntity == null){
                return null;
            }
                
            if (category == null){
                category = myCategory;
            }

            ni.animation.AnimatorSerializer root = new ni.animation.AnimatorSerializer (ni.utils.str.Str.Empty, "", ni.animation.AnimatorType.meshAnimator);

            // One object holds all sequences and independent parts. Dependent parts are not
            // listed.
            ni.animation.AnimatorObjectSerializer serOffsetObj = new ni.animation.AnimatorObjectSerializer (name, category, true, false);

            root.addObject (serOffsetObj);

            ActionList<ni.utils.str.Str> sequences = myMainMeshAnimator.getSequences ();
            for (int i = 0; i < sequences.size (); i ++){
                ni.utils.str.Str seqName = sequences.get (i);
                ni.animation.mesh.Sequence seq = myMainMeshAnimator.getSequence (seqName);
                serializeKeyFramesFromSequence (serOffsetObj, seq, seqName.String);
            }

            serOffsetObj.Serializer.add ("base", nameOfBase);

            List<ni.animation.mesh.SequencePart> parts = myMainMeshAnimator.getParts ();
            for (int i = 0; i < parts.Count; i ++){
                ni.animation.mesh.SequencePart seq = parts [i];
                if (seq.myIndependent){
                    ni.animation.AnimatorPartSerializer part = new ni.animation.AnimatorPartSerializer (seq.mySequencePart.getName().String,
                        seq.mySequenceName.String, seq.mySequencePart.PartType);

                    serOffsetObj.addPart (part);
                }
            }

            if (addToRegistry){
                string filePath = BuildAnimationPath (name.String);
                if (File.Exists (filePath)){
                    Debug.LogError ("file " + filePath + " already exists");
                    File.Delete (filePath);
                }

                // The version, format and category keys are added after writeToFile, to the
                // serializer passed to registerNewObject. The category is copied from the
                // serializer's "t" value.
                root.writeToFile (filePath, true);
                serOffsetObj.Serializer.add ("ver", "1.0");
                serOffsetObj.Serializer.add ("format", "meshAnimator");
                serOffsetObj.Serializer.add ("category", serOffsetObj.Serializer.getString ("t", ""));

                ni.animation.AnimatorRegistry.registerNewObject (serOffsetObj.Serializer, null, false);

                // Runs the animation import after registering.
                ni.animation.AnimatorImporter.importAnimation (false);
            }
            return serOffsetObj;
        }
    
        public void CloseEditor (){
            // Clears the selection and all parts, leaves mesh editor mode and loads the previous
            // level or window. It then destroys this hook, which also runs the handler that
            // removes the mouse listener.
            ClearSelection (false);
            ClearAll ();

            DebugTools.CloseMeshAnimatorEditor ();
            GameContext.setMeshEditorMode (false);
            GameContext.levelManager.loadLevelOrWindow (GameContext.levelManager.getPreviousStatePath (), 0);
            this.destroy ();
        }

        private void updateTransformState (){
            // Copies each part's actual local pose into its ObjectTransform: position, normalized
            // z and y angles, and x/y scale. The main entity is not in myEntities and is skipped.
            for (int i = 0; i < myEntities.Count; i++) {
                ObjectTransform transform = myEntities [i].GetComponent<ObjectTransform> (ObjectTransform.index);
                transform.SetPosition (transform.GetBaseObject ().transform.localPosition);

                Vector3 scale = transform.GetBaseObject ().transform.localScale;
                transform.SetXYAngle (ObjectTransform.NormalizeAngle (transform.GetBaseObject ().transform.localEulerAngles.z));
                transform.SetXZAngle (ObjectTransform.NormalizeAngle (transform.GetBaseObject ().transform.localEulerAngles.y));
                transform.SetScale (scale.x, scale.y);
            }
        }

        public void SetFrame (int frameIndex){
            if (myMainMeshAnimator != null) {
                // Stores edits for the frame being left before the index changes. Frame index
                // changes made any other way skip this step.
                reCreateAllFrames ();

                myActiveFrameIndex = frameIndex;

                // Pauses the main entity's animation component, so the shown frame stays fixed
                // while editing.
                myMainMeshAnimator.getEntity ().GetComponent<AnimationComponent>(AnimationComponent.index).SetPause(true);

                myMainMeshAnimator.setFrame (frameIndex);
                updateTransformState ();

                if (myMeshAnimatorEditorWindow != null) {
                    GameContext.eventRouter.fireEvent<ResetRequestEvent> (new ResetRequestEvent());
                }
            }
        }

        public void OnEditorRefresh (){
            reCreateAllFrames ();
        }

        /// <summary>
        /// With cameras, the sequence gets eight camera slots, each a one-frame sequence. Each part
        /// then gets a frame-0 key frame added to the top-level sequence. This requires an editor
        /// window, because the properties panel is used afterwards.
        /// </summary>
        public void AddSequence (String name, bool cameras = true){
            Str seqName = Str.create (name);

            ni.animation.mesh.Sequence sequence;

            if (cameras) {
                sequence = new ni.animation.mesh.Sequence ();
                sequence.myCameras = new ActionList<ni.animation.mesh.Sequence> (8);
                for (int i = 0; i < 8; i++) {
                    sequence.myCameras.set (i, createMeshAnimatorSequenceNoCamera ());
                }
                myMainMeshAnimator._sys_addSequence (seqName, sequence);
            } else {
                sequence = createMeshAnimatorSequenceNoCamera ();
                myMainMeshAnimator._sys_addSequence (seqName, sequence);
            }

            List<ni.animation.mesh.SequencePart> parts = myMainMeshAnimator.getParts ();

            for (int i = 0; i < parts.Count; i ++){
                Str partName = parts [i].mySequenceName;

                KeyFrameUtils.AddKeyFrame (KeyFrameUtils.CreateKeyFrame (partName, myParts.get (partName), 0), sequence);
            }

            myMeshAnimatorEditorWindow.GetPropertiesPanel ().selectAll ();

            GameContext.eventRouter.fireEvent<ClearRequestEvent> (new ClearRequestEvent ());
        }

        /// <summary>
        /// Used by AddSequence for the whole sequence or for each camera slot. It holds one empty
        /// frame and no key frames.
        /// </summary>
        private static ni.animation.mesh.Sequence createMeshAnimatorSequenceNoCamera (){
            ni.animation.mesh.Sequence sequence = new ni.animation.mesh.Sequence ();
            sequence.myFrames = new ni.animation.mesh.Frame[1];

            ni.animation.mesh.Frame f = new ni.animation.mesh.Frame ();
            sequence.myFrames [0] =  f;

            return sequence;
        }

        public void SetPartType (Str partType){
            // Applies only when exactly one part is selected. Enum.Parse throws ArgumentException
            // when the string does not name a PartTypeEnum member.
            if (mySelectedObjects.Count == 1) {
                ObjectTransform transform = mySelectedObjects [0].GetComponent<ObjectTransform> (ObjectTransform.index);
                RendererComponent r = mySelectedObjects [0].GetComponent<RendererComponent> (RendererComponent.index);
                transform.GetBaseObject ().PartType = (ni.game.based.PartTypeEnum)(System.Enum.Parse (typeof(ni.game.based.PartTypeEnum), partType.String));
                // Only tech types get alpha 0.5 and a shader refresh. Switching a part back to a
                // normal type leaves its alpha unchanged.
                if (ni.game.based.BaseObject.isTechPartType ((ni.game.based.PartTypeEnum)(System.Enum.Parse (typeof(ni.game.based.PartTypeEnum), partType.String)))) {
                    r.rendererHolder.setAlpha (0.5f);
                    r.rendererHolder.updateShader ();
                }
            }

        }

        private void onMouseClickEvent (ni.ui.MouseClickEvent e){
            if (GameContext.isMeshEditorMode ()) {
                // Acts only in mesh editor mode and only when neither Alt nor Ctrl is held. A
                // click that hits nothing, or a click with a button other than the left one,
                // clears the selection. The event fires only if something was selected.
                if (!GameContext.windowManager.isAnyAltPressed() && !GameContext.windowManager.isAnyControlPressed()) {
                    if (GameContext.windowManager.isRaycastHitsEmpty() || !e.isLeftButtonClick) {
                        ClearSelection((mySelectedObjects.Count != 0));
                    }
                }
            }
        }

        private int compareByZ (Str o1,  Str o2){
            ForwardingEntity p1 = myParts.get (o1);
            Entity p2 = myParts.get (o2);
            ni.game.based.BaseObject part1 = p1.GetComponent<ObjectTransform> (ObjectTransform.index).GetBaseObject ();
            ni.game.based.BaseObject part2 = p2.GetComponent<ObjectTransform> (ObjectTransform.index).GetBaseObject ();
            // Equal z (as judged by NIMathUtils.equal) sorts as a tie. Otherwise the higher z
            // comes first, so a part at 0.0002 sorts before one at -0.0001. List.Sort is unstable,
            // so tied parts may swap.
            if (ni.utils.math.NIMathUtils.equal (part1.transform.localPosition.z, part2.transform.localPosition.z)) {
                return 0;
            }
            if (part1.transform.localPosition.z > part2.transform.localPosition.z) {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Sets each child up against the main animator and draws its gizmos in blue. It returns
        /// true for every child.
        /// </summary>
        private bool adjustPart (BaseObject child){
            child.setCalcVars (myMainMeshAnimator);
            child.drawGizmos (Color.blue);
            return true;
        }
    }
}
