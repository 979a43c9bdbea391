/*
 * Gives an entity a set of labels and keeps one static registry, shared by every instance, from
 * each label to the entities that carry it. AddLabel and RemoveLabel change this component's list
 * and the registry together, then fire a LabelAddedEvent or LabelRemovedEvent. Labels are saved as
 * one ';'-joined string and reloaded through AddLabel, so loading also fills the registry and
 * fires events. Reset and LoadLabels take the owner out of the registry before clearing the list.
 * The selector scale is a separate pair of floats that calls a change callback on each set.
 */
using System.Collections.Generic;
using App;
using Audio;
using Collections;
using EditorEvents;
using Tweening;
using ni.game.logic;
using ni.serialization;
using ni.utils.str;

namespace Editor
{
    public class LabelComponent : ComponentKey
    {
        #region Variables

        public readonly List<Str> myLabels = new List<Str>();
        /// <summary>
        /// Static, so it outlives any one component; entries are only taken out through
        /// RemoveLabel.
        /// </summary>
        private static readonly KeyValueMap<Str, List<ForwardingEntity>> myLabeledEntities = new KeyValueMap<Str, List<ForwardingEntity>>();

        public ActionCallback onSelectorScaleChangedDelegate;

        private float mySelectorScaleX = 1;
        private float mySelectorScaleY = 1;

        public static readonly int index = ComponentMetaRegistry.Register(typeof(LabelComponent)).GetIndex();
        #endregion

        public override void Reset()
        {
            mySelectorScaleX = 1;
            mySelectorScaleY = 1;
            if (myLabels.Count > 0)
            {
                // The registry must be cleaned before the list is cleared, because
                // RemoveEntityLabels removes by walking this list.
                RemoveEntityLabels((ForwardingEntity) GetOwner().Unwrap());
            }

            myLabels.Clear();
        }

        /// <summary>
        /// An unknown label gets a new empty list that is stored in the registry, so even a lookup
        /// adds an entry.
        /// </summary>
        public static List<ForwardingEntity> GetLabeledEntities(Str label)
        {
            List<ForwardingEntity> entityList = myLabeledEntities.get(label);
            if (entityList == null)
            {
                entityList = new List<ForwardingEntity>();
                myLabeledEntities.set(label, entityList);
            }

            return entityList;
        }

        public void AddLabel(Str label)
        {
            // Empty labels and labels already on this entity are ignored, so the registry never
            // lists an entity twice under one label.
            if (!Str.isNullOrEmpty(label) && !myLabels.Contains(label))
            {
                GetLabeledEntities(label).Add((ForwardingEntity) GetOwner().Unwrap());
                myLabels.Add(label);
                GameContext.eventRouter.fireEvent(new LabelAddedEvent((ForwardingEntity) GetOwner().Unwrap(), label));
            }
        }

        public void RemoveLabel(Str label)
        {
            if (!Str.isNullOrEmpty(label) && myLabels.Contains(label))
            {
                GetLabeledEntities(label).Remove((ForwardingEntity) GetOwner().Unwrap());
                myLabels.Remove(label);
                GameContext.eventRouter.fireEvent(new LabelRemovedEvent((ForwardingEntity) GetOwner().Unwrap(), label));
            }
        }

        /// <summary>
        /// Returns the entity that was labelled first among those still carrying the label, or null
        /// when none do.
        /// </summary>
        public static Entity FindEntity(Str label)
        {
            List<ForwardingEntity> list = GetLabeledEntities(label);
            if (list.Count == 0)
            {
                return null;
            }

            return list[0];
        }

        public float GetSelectorScaleX()
        {
            return mySelectorScaleX;
        }

        public float GetSelectorScaleY()
        {
            return mySelectorScaleY;
        }

        public void SetSelectorScaleX(float v)
        {
            mySelectorScaleX = v;
            // ApplyObjectSelectorScale sets X and then Y, so the callback fires twice, and the
            // first time it sees the new X with the old Y.
            if (onSelectorScaleChangedDelegate != null)
            {
                onSelectorScaleChangedDelegate();
            }
        }

        public void SetSelectorScaleY(float v)
        {
            mySelectorScaleY = v;
            if (onSelectorScaleChangedDelegate != null)
            {
                onSelectorScaleChangedDelegate();
            }
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            var data = string.Empty;
            // Labels are joined with no trailing separator: "a" and "b" give "a;b". With no labels
            // the key is not written at all.
            for (var i = 0; i < myLabels.Count; i++)
            {
                if (i == myLabels.Count - 1)
                {
                    data += myLabels[i].String;
                }
                else
                {
                    data = data + myLabels[i].String + ";";
                }
            }

            if (!string.IsNullOrEmpty(data))
            {
                serializer.add("labelComponentData", data);
            }
        }

        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);
            // Pieces that are empty, such as those from ";;", are skipped, and AddLabel drops any
            // repeats.
            Str[] strs = serializer.getStr("labelComponentData").split(';');
            foreach (Str str in strs)
            {
                if (!Str.isNullOrEmpty(str))
                {
                    AddLabel(str);
                }
            }

            // The owner must also have a NameComponent, whose game-object type picks the selector
            // scale.
            ApplyObjectSelectorScale((ForwardingEntity) GetOwner().Unwrap());
        }

        public static bool IsLabeledWith(ForwardingEntity entity, Str label)
        {
            List<ForwardingEntity> entityList = GetLabeledEntities(label);
            for (var k = 0; k < entityList.Count; k++)
            {
                if (entity == entityList[k])
                {
                    return true;
                }
            }

            return false;
        }

        public static void RemoveEntityLabels(ForwardingEntity entity)
        {
            LabelComponent labelComponent = entity.GetComponent<LabelComponent>(index);
            if (labelComponent != null)
            {
                List<Str> labels = labelComponent.myLabels;
                // RemoveLabel takes the label out of this same list, so the loop walks backwards
                // to keep the remaining indices valid.
                for (var i = labels.Count - 1; i >= 0; i--)
                {
                    Str labelStr = labels[i];
                    labelComponent.RemoveLabel(labelStr);
                }
            }
        }

        public static void ApplyObjectSelectorScale(ForwardingEntity entity)
        {
            // Looks up the selector scale registered for the entity's game-object type and copies
            // it onto the entity's LabelComponent.
            ObjectSelectorRegistryItem itm =
                ObjectSelector.getObjectSelectorRegistryItem(
                    entity.GetComponent<NameComponent>(NameComponent.index).GameObjectType());
            LabelComponent lc = entity.GetComponent<LabelComponent>(index);
            lc.SetSelectorScaleX(itm.ScaleX);
            lc.SetSelectorScaleY(itm.ScaleY);
        }

        /// <summary>
        /// Replaces the current labels with those in a ';'-separated string. A null or empty string
        /// leaves the entity with no labels.
        /// </summary>
        public void LoadLabels(string labelsCSV)
        {
            if (myLabels.Count > 0)
            {
                RemoveEntityLabels((ForwardingEntity) GetOwner().Unwrap());
            }

            myLabels.Clear();
            if (string.IsNullOrEmpty(labelsCSV))
            {
                return;
            }

            string[] labelArray = labelsCSV.Split(';');
            foreach (string label in labelArray)
            {
                if (!string.IsNullOrEmpty(label))
                {
                    AddLabel(Str.create(label));
                }
            }
        }
    }
}
