/*
 * Stores an entity's tags as a raw ';'-separated string and, after unSerialize, as an array of
 * Str. HasTag reads only the array, so tags written straight into myTags are not visible to it
 * until the next load. FindEntityWithTag scans only entities that carry both a
 * MeshAnimationComponent and a TagComponent.
 */
using System.Collections.Generic;
using System.Linq;
using App;
using Collections;
using EditorEvents;
using Tweening;
using ni.serialization;
using ni.utils.str;

namespace Editor
{
    public class TagComponent : ComponentKey
    {
        private Str[] myTagsArray;
        public string myTags = string.Empty;

        public static int index = ComponentMetaRegistry.Register(typeof(TagComponent)).GetIndex();

        public override void Reset()
        {
            myTags = string.Empty;
            myTagsArray = null;
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            if (!string.IsNullOrEmpty(myTags))
            {
                serializer.add("tags", myTags);
            }
        }

        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);
            myTags = serializer.getString("tags", "");

            // "a;b" gives two tags, and an empty string gives a single empty tag.
            string[] tagsArray = myTags.Split(';');

            if (tagsArray.Length == 0)
            {
                return;
            }

            myTagsArray = new Str[tagsArray.Length];

            for (var i = 0; i < tagsArray.Length; i++)
            {
                myTagsArray[i] = Str.create(tagsArray[i]);
            }
        }

        public bool HasTag(Str tag)
        {
            // The array stays null until the first unSerialize, so HasTag is false before then.
            if (myTagsArray != null && myTagsArray.Contains(tag))
            {
                return true;
            }

            return false;
        }

        public static Entity FindEntityWithTag(Str tag)
        {
            // The filter is built on every call, and only entities with both component types are
            // checked.
            IGenericIndexed<Entity> entities = GameContext.entityEngine.getEntities(GameContext.entityEngine
                .createFilter(new[] { typeof(MeshAnimationComponent), typeof(TagComponent) }).build());
            for (var i = 0; i < entities.size(); i++)
            {
                var entity = (ForwardingEntity) entities.get(i).Unwrap();
                if (entity.GetComponent<TagComponent>(index).HasTag(tag))
                {
                    // The first match in the engine's order is returned.
                    return entity;
                }
            }

            return null;
        }

        public static List<Entity> GetTaggedEntities(Str tag)
        {
            return null;
        }
    }
}
