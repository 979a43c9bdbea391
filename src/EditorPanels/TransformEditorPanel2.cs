/*
 * Edits the scale X, scale Y and angle shared by every level entity of one object type, kept in a
 * per-type TransformData registry entry. LoadTransform picks the type, fills the spin controls
 * from its entry and binds them to a new TransformHandler. Each change rescales or rotates every
 * matching entity relative to the old registry value, then stores the new value. applyToEntities
 * walks every layer of the level and runs a callback on each matching ObjectTransform.
 * GetWindowWidth undoes the global values on all entities and resets the entry; apply and
 * FinishChanges save the registry.
 */
namespace EditorPanels
{
    using Tweening;
    using Contracts;
    using Collections;
    using EditorEvents;
    using Editor;
    using App;
    using ni.game.based;
    using ni.game.based.ui;
    using ni.ui;
    using ni.utils.str;
    using UnityEngine;

    public class TransformEditorPanel2 : FoldableComponent
    {
        private NISpinControl myScaleXControl;
        private NISpinControl myScaleYControl;
        private NISpinControl myAngleControl;
        private Str myCurrentObjectType;
        private static readonly Str strEditorTransformGlobalPropertiesPath;

        static TransformEditorPanel2()
        {
            strEditorTransformGlobalPropertiesPath = Str.create("Data/Windows/EditorTransformGlobalProperties");
        }

        protected override void onCreated()
        {
            base.myComponentPanelName = "TransformPanelGlobals";
            base.myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(base.myComponentPanelName);
            base.myPanel.loadFromFile(strEditorTransformGlobalPropertiesPath);
            base.addChild(base.myPanel, new Vector3(), false);
            base.onCreated();
            this.myScaleXControl = this.getChildByName<NISpinControl>("ScaleXSpin");
            this.myScaleYControl = this.getChildByName<NISpinControl>("ScaleYSpin");
            this.myAngleControl = this.getChildByName<NISpinControl>("AngleSpin");
        }

        /// <summary>
        /// A new handler is bound on each load that the fold state does not skip, and it captures
        /// the registry entry for the chosen type. When ApplyFoldState returns true, the current
        /// type and the existing delegates stay as they were.
        /// </summary>
        public void LoadTransform(Str objectType, ObjectTransform transformData)
        {
            TransformHandler handler = new TransformHandler();
            handler.Owner = this;
            if (!base.ApplyFoldState())
            {
                this.myCurrentObjectType = objectType;
                handler.regItem = ObjectTransform.GetOrCreateTransformData(this.myCurrentObjectType);
                this.myScaleXControl.setValue(handler.regItem.ScaleX, false);
                this.myScaleXControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(handler.ScaleXChanged));
                this.myScaleYControl.setValue(handler.regItem.ScaleY, false);
                this.myScaleYControl.setOnValueChangeDelegate(new NISpinControl.OnValueChangeDelegate(handler.ScaleYChanged));
                this.myAngleControl.setValue(handler.regItem.XYAngle, true);
                this.myAngleControl.setOnValueUpdateDelegate(new NISpinControl.OnValueUpdateDelegate(handler.AngleChanged));
            }
        }

        public void applyToEntities(Str objectType, TransformCallback transformDataDelegate)
        {
            // Does nothing unless the current level object is an EELevelObject.
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject != null)
            {
                for (int i = 0; i < GameSettings.LayersNumber(); i++)
                {
                    IIndexedCollection<ForwardingEntity> entities = levelObject.getEntities(i);
                    // Entities are visited from last to first within each layer.
                    for (int j = entities.size() - 1; j >= 0; j--)
                    {
                        Entity e = entities.get(j);
                        NameComponent o = e.GetComponent<NameComponent>(NameComponent.index);
                        // The types are compared by reference, so only entities whose
                        // GameObjectType returns the very same Str instance match.
                        if ((object) objectType == (object) o.GameObjectType())
                        {
                            ObjectTransform v = e.GetComponent<ObjectTransform>(ObjectTransform.index);
                            // With a null callback every entity is still visited, but nothing
                            // changes.
                            if (transformDataDelegate != null)
                            {
                                transformDataDelegate(v);
                            }
                        }
                    }
                }
            }
        }

        public override void apply()
        {
            ObjectTransform.SaveTransformRegistry();
        }

        /// <summary>
        /// Divides each matching entity's scales by the global ones and subtracts the global angle,
        /// then resets the registry entry. For example, with a global scale of 2 an entity at 6
        /// goes back to 3. The reset has to come after the undo, because the undo reads the entry's
        /// values.
        /// </summary>
        public void GetWindowWidth()
        {
            this.resetPropertiesInEntities();
            ObjectTransform.GetOrCreateTransformData(this.myCurrentObjectType).Reset();
        }

        public void FinishChanges()
        {
            this.GetWindowWidth();
            ObjectTransform.SaveTransformRegistry();
        }

        /// <summary>
        /// All three callbacks share one handler that holds the current type's registry entry, so
        /// they all divide or subtract using the same global values.
        /// </summary>
        private void resetPropertiesInEntities()
        {
            GlobalDeltaHandler handler = new GlobalDeltaHandler();
            handler.regItem = ObjectTransform.GetOrCreateTransformData(this.myCurrentObjectType);
            this.applyToEntities(this.myCurrentObjectType, new TransformCallback(handler.ApplyScaleXRatio));
            this.applyToEntities(this.myCurrentObjectType, new TransformCallback(handler.ApplyScaleYRatio));
            this.applyToEntities(this.myCurrentObjectType, new TransformCallback(handler.ApplyAngleOffset));
        }

        private sealed class TransformHandler
        {
            public TransformEditorPanel2 Owner;
            public TransformData regItem;

            internal void ScaleXChanged(float value)
            {
                ScaleXHandler handler = new ScaleXHandler();
                handler.Handler = this;
                handler.value = value;
                // Entities are scaled by new over old before the registry is updated, because
                // ApplyScaleX divides by regItem.ScaleX. With registry 2, new value 3 and entity
                // 4, the entity becomes 3·4/2 = 6; updating the registry first would make the
                // ratio 1.
                this.Owner.applyToEntities(this.Owner.myCurrentObjectType, new TransformCallback(handler.ApplyScaleX));
                this.regItem.ScaleX = handler.value;
            }

            internal void ScaleYChanged(float value)
            {
                ScaleYHandler handler = new ScaleYHandler();
                handler.Handler = this;
                handler.value = value;
                // Same ordering as ScaleXChanged, applied to the Y scale.
                this.Owner.applyToEntities(this.Owner.myCurrentObjectType, new TransformCallback(handler.ApplyScaleY));
                this.regItem.ScaleY = handler.value;
            }

            /// <summary>
            /// Normalizes the angle, rotates every matching entity by its difference from the
            /// stored angle, then stores and shows it. The normalized angle is returned to the
            /// control's update delegate. For example, a stored angle of 0.5 and a new one of 0.8
            /// add 0.3 to each entity.
            /// </summary>
            internal float AngleChanged(float angle)
            {
                AngleHandler handler = new AngleHandler();
                angle = ObjectTransform.NormalizeAngle(angle);
                handler.deltaAngleInRadians = angle - this.regItem.XYAngle;
                this.Owner.applyToEntities(this.Owner.myCurrentObjectType, new TransformCallback(handler.ApplyAngleDelta));
                this.regItem.XYAngle = angle;
                this.Owner.myAngleControl.setValue(angle, false);
                return angle;
            }
        }

        private sealed class ScaleXHandler
        {
            public float value;
            public TransformHandler Handler;

            internal void ApplyScaleX(ObjectTransform entData)
            {
                entData.SetScaleX((this.value * entData.GetScaleX()) / this.Handler.regItem.ScaleX);
            }
        }

        private sealed class ScaleYHandler
        {
            public float value;
            public TransformHandler Handler;

            internal void ApplyScaleY(ObjectTransform entData)
            {
                entData.SetScaleY((this.value * entData.GetScaleY()) / this.Handler.regItem.ScaleY);
            }
        }

        private sealed class AngleHandler
        {
            public float deltaAngleInRadians;

            internal void ApplyAngleDelta(ObjectTransform entData)
            {
                entData.SetXYAngle(entData.GetXYAngle() + this.deltaAngleInRadians);
            }
        }

        private sealed class GlobalDeltaHandler
        {
            public TransformData regItem;

            internal void ApplyScaleXRatio(ObjectTransform entData)
            {
                entData.SetScaleX(entData.GetScaleX() / this.regItem.ScaleX);
            }

            internal void ApplyScaleYRatio(ObjectTransform entData)
            {
                entData.SetScaleY(entData.GetScaleY() / this.regItem.ScaleY);
            }

            internal void ApplyAngleOffset(ObjectTransform entData)
            {
                entData.SetXYAngle(entData.GetXYAngle() - this.regItem.XYAngle);
            }
        }

        /// <summary>
        /// Callback type that applyToEntities runs on the ObjectTransform of each matching entity.
        /// </summary>
        public delegate void TransformCallback(ObjectTransform entData);
    }
}
