/*
 * Gives an entity a display name, a locale, a game-object type and a separate lookup name. The
 * lookup name (NameComponentData) is tracked in a static registry from each name to the entities
 * that carry it. SetNameComponentData, removeName and Reset keep that registry in step with the
 * component. FireNameEvents sends action events built from the type and the lookup name. Only
 * non-empty fields are written on serialize, and unSerialize puts each field back through its
 * setter.
 */
using System.Collections.Generic;
using App;
using Collections;
using EditorEvents;
using Tweening;
using ni.game.gameresources.events;
using ni.serialization;
using ni.utils.str;

namespace Editor
{
    public class NameComponent : ComponentKey
    {
        private Str myName = Str.Empty;
        private Str myNameComponentData = Str.Empty;
        private Str myNameLocale = Str.Empty;
        /// <summary>
        /// Reset sets the type back to "newObject".
        /// </summary>
        private Str myGameObjectType = strNewObject;

        /// <summary>
        /// Shared by every instance; a name that has been looked up keeps its list even after it
        /// empties.
        /// </summary>
        private static readonly KeyValueMap<Str, List<ForwardingEntity>> myNamedEntities = new KeyValueMap<Str, List<ForwardingEntity>>();
        public static readonly int index = ComponentMetaRegistry.Register(typeof(NameComponent)).GetIndex();
        private static readonly Str strNewObject = Str.create("newObject");

        public override void Reset()
        {
            // The entity is removed from the list for its current lookup name before the fields
            // are cleared. When that name is empty, the empty-name list is the one changed.
            RemoveNamedEntity(myNameComponentData, (ForwardingEntity) GetOwner().Unwrap());

            myName = Str.Empty;
            myNameComponentData = Str.Empty;
            myNameLocale = Str.Empty;
            myGameObjectType = strNewObject;
        }

        public Str NameComponentData
        {
            get { return myNameComponentData; }
        }

        public Str Name
        {
            get { return myName; }
            set { myName = value; }
        }

        public Str NameLocale() { return myNameLocale; }

        public void NameLocale(Str value) { myNameLocale = value; }

        public Str GameObjectType() { return myGameObjectType; }

        public void GameObjectType(Str value) { myGameObjectType = value; }

        public void FireNameEvents(string message)
        {
            Str gameObjectType = GameObjectType();
            if (!Str.isNullOrEmpty(gameObjectType))
            {
                // The event text is the message followed by the type, for example "spawn" and
                // "tree" give "spawn:EntityWithType_tree".
                GameContext.eventRouter.fireEvent(new ActionEvent(message + ":EntityWithType_" + gameObjectType?.ToString()));
            }

            Str str = NameComponentData;
            if (!Str.isNullOrEmpty(str))
            {
                GameContext.eventRouter.fireEvent(new ActionEvent(message + ":EntityWithName_" + str?.ToString()));
            }
        }

        public static List<ForwardingEntity> GetOrCreateNamedEntities(Str str)
        {
            // The registry rejects null names. An unknown name gets a new empty list, which is
            // stored.
            if (str == null)
            {
                throw new ParseException("name cannot be null");
            }

            List<ForwardingEntity> entityList = myNamedEntities.get(str);
            if (entityList == null)
            {
                entityList = new List<ForwardingEntity>();
                myNamedEntities.set(str, entityList);
            }

            return entityList;
        }

        public void SetNameComponentData(Str v)
        {
            // The check compares references, not text. An equal string held in another Str object
            // still runs the remove and add, which leaves the entity listed once.
            if (!ReferenceEquals(v, myNameComponentData))
            {
                ForwardingEntity entity = (ForwardingEntity) GetOwner().Unwrap();
                if (!Str.isNullOrEmpty(myNameComponentData))
                {
                    GetOrCreateNamedEntities(myNameComponentData).Remove(entity);
                }

                myNameComponentData = v;
                // The new value is registered even when it is empty. A null value throws here,
                // after the field has already been set.
                GetOrCreateNamedEntities(myNameComponentData).Add(entity);
            }
        }

        /// <summary>Takes the entity off the list of its name and leaves it without one.</summary>
        public void removeName()
        {
            if (!Str.isNullOrEmpty(myNameComponentData))
            {
                GetOrCreateNamedEntities(myNameComponentData).Remove((ForwardingEntity) GetOwner().Unwrap());
                myNameComponentData = Str.Empty;
            }
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            if (!Str.isNullOrEmpty(Name))
            {
                serializer.add("name", Name.String);
            }

            if (!Str.isNullOrEmpty(NameComponentData))
            {
                serializer.add("nameComponentData", NameComponentData.String);
            }

            if (!Str.isNullOrEmpty(NameLocale()))
            {
                serializer.add("name.locale", NameLocale().String);
            }
        }

        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);
            // The display name is set directly and does not touch the registry; only
            // nameComponentData is registered.
            Name = serializer.getStr("name");
            SetNameComponentData(serializer.getStr("nameComponentData"));
            NameLocale(serializer.getStr("name.locale"));
        }

        public static List<ForwardingEntity> GetEntitiesByName(Str name)
        {
            return GetOrCreateNamedEntities(name);
        }

        /// <summary>
        /// Returns the entity that was registered first under the name, or null when the list is
        /// empty.
        /// </summary>
        public static ForwardingEntity FindEntityByName(Str name)
        {
            List<ForwardingEntity> list = GetOrCreateNamedEntities(name);
            if (list.Count == 0)
            {
                return null;
            }

            return list[0];
        }

        public static void RemoveNamedEntity(Str name, ForwardingEntity toBeRemoved)
        {
            GetOrCreateNamedEntities(name).Remove(toBeRemoved);
        }
    }
}
