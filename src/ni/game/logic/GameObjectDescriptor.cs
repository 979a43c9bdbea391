/*
 * Describes one kind of game object loaded from JSON: its role, display strings, animation
 * sequence, spot flags and an ordered set of features. It also applies that description to
 * entities. unSerialize reads the fields and derives the binding key through
 * GameObjectDescriptorManager.createBindingKey. It loads each feature through FeatureFabric and
 * keeps a list and a by-name map in step. bind runs every feature's bind on an entity, then
 * registers the role, fires the bind hook, adds a click listener and calls the entity's bind
 * delegate. unbind calls the unbind hook, each feature's unbind and the role removal.
 */
using System;
using System.Collections.Generic;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;
using ni.game.based;
using ni.game.logic.features;
using ni.game.logic.actions;
using ni.game.logic.craft;
using Tweening;
using Collections;
using EditorEvents;
using Editor;

namespace ni.game.logic
{
    public class GameObjectDescriptor : ISerializable
    {
        public Str getRole() => myRole;
        public Str getName() => myName;
        public Str getIconName() => myIconName;

        public void setLocalizedName(String localizedName) => myLocalizedName = localizedName;
        public void setName(Str name) => myName = name;
        public String LocalizedName => myLocalizedName;

        /// <summary>
        /// When no localized text is set, returns the raw name wrapped in percent signs. For
        /// example, name "tree" with no locale gives "%tree%", and a null name gives "%%".
        /// </summary>
        public String getLocalizedName()
        {
            if (!String.IsNullOrEmpty(myLocalizedName))
            {
                return myLocalizedName;
            }
            return "%" + this.getName()?.ToString() + "%";
        }

        public Str getDescription() => myDescription;
        public Str getSequence() => mySequence;
        public String getObjName() => myObjName;
        public Str getBindingKey() => myBindingKey;
        public bool isSpotBlocker() => mySpotBlocker;
        public bool isIgnoreSpots() => myIgnoreSpots;
        public List<FeatureBase> getAllFeatures() => myFeatures;
        public FeatureBase getFeature(Str featureName) => myFeaturesByName.get(featureName);
        public Str getRoleType() => myRoleType;
        public String getSelectorType() => mySelectorType;
        public void setSelectorType(String selectorType) => mySelectorType = selectorType;
        public Str getSelectorColor() => mySelectorColor;
        public Str[] getBaseRole() => myBaseRole;


        Str myRole = Str.Empty;
        Str myRoleType = Str.Empty;
        String mySelectorType = String.Empty;
        Str myName = Str.Empty;
        Str myIconName = Str.Empty;
        Str myDescription = Str.Empty;
        /// <summary>
        /// Starts empty, but unSerialize reads it with a null default, so after loading it can be
        /// null when "name.locale" is absent.
        /// </summary>
        String myLocalizedName = String.Empty;
        Str mySequence = Str.Empty;
        String myObjName = String.Empty;
        Str myBindingKey = Str.Empty;

        /// <summary>
        /// These two have no initializer; myBaseRole stays null unless a non-empty "baseRole" is
        /// loaded.
        /// </summary>
        Str mySelectorColor;
        Str[] myBaseRole;
        
        bool mySpotBlocker;
        bool myIgnoreSpots;

        /// <summary>
        /// The list keeps feature order for bind and unbind, and the map gives lookup by name;
        /// addFeature and removeFeature update both together.
        /// </summary>
        readonly List<FeatureBase> myFeatures = new List<FeatureBase>();
        readonly KeyValueMap<Str, FeatureBase> myFeaturesByName = new KeyValueMap<Str, FeatureBase>();


        public void unSerialize(JsonSerializer serializer)
        {
            myRole = serializer.getStr("role");
            myRoleType = serializer.getStr("roleType");
            mySelectorType = serializer.getString("selectorType", "");
            mySelectorColor = serializer.getStr("selectorColor");
            myName = serializer.getStr("name");
            myIconName = serializer.getStr("iconName");
            myDescription = serializer.getStr("description");
            myLocalizedName = serializer.getString("name.locale", null);
            mySequence = serializer.getStr("sequence");
            myObjName = serializer.getString("objName", "");

            Str baseRole = serializer.getStr("baseRole");
            // Splits on semicolons, so "a;b" gives two base roles. An empty or missing value
            // leaves the previous array, which is null on a fresh descriptor.
            if (!Str.isNullOrEmpty(baseRole))
            {
                myBaseRole = baseRole.split(';');
            }

            mySpotBlocker = serializer.getBool("spotBlocker", false);
            myIgnoreSpots = serializer.getBool("ignoreSpots", false);
            // Has to run after name, sequence and objName are read, because the key is built from
            // them; for example "tree", "idle" and "a" give "tree#idle$a".
            myBindingKey = GameObjectDescriptorManager.createBindingKey(myName.String, mySequence.String, myObjName);

            // A missing "features" array leaves the descriptor with no features; otherwise
            // features are added in array order.
            JsonSerializer.Array featuresSerializer = serializer.getArray("features");
            if (featuresSerializer != null)
            {
                for (int i = 0; i < featuresSerializer.size(); i++)
                {
                    FeatureBase feature = FeatureFabric.loadFromJson(featuresSerializer.getItem(i));
                    this.addFeature(feature);
                }
            }
        }

        public void removeFeature(Str name)
        {
            // Removing a name that has no feature does nothing.
            FeatureBase feature = myFeaturesByName.get(name);
            if (feature != null)
            {
                this.removeFeature(feature);
            }
        }

        public void removeFeature(FeatureBase feature)
        {
            // Walks backwards so RemoveAt does not shift unvisited items, and removes every
            // occurrence of this exact instance.
            for (int i = myFeatures.Count - 1; i>=0; i--)
            {
                if (myFeatures[i] == feature)
                {
                    myFeatures.RemoveAt(i);
                }
            }
            // Drops whatever entry is stored under this feature's name.
            myFeaturesByName.remove(feature.getName());
        }

        public void addFeature(FeatureBase feature)
        {
            // Removing first means re-adding the same instance moves it to the end instead of
            // listing it twice.
            removeFeature(feature);
            myFeatures.Add(feature);
            myFeaturesByName.set(feature.getName(), feature);
        }

        public void serialize(JsonSerializer serializer)
        {

        }

        /// <summary>
        /// Binds features in list order; role registration, hooks, the click listener and the bind
        /// delegate only run after every feature has bound.
        /// </summary>
        public void bind(ForwardingEntity entity)
        {
            for (int i = 0; i < myFeatures.Count; i++)
            {
                myFeatures[i].bind(entity);
                // A feature may kill the entity while binding; the method then stops, so later
                // features and the role registration are skipped.
                if (!entity.isAlive())
                {
                    return;
                }
            }

            GameContext.gameObjectDescriptorManager._addRole(myRole, entity);
            if (GameObjectDescriptorManager.bindHook != null)
            {
                GameObjectDescriptorManager.bindHook.Invoke(entity);
            }

            // Each successful bind adds one more left-click listener. A click raises an
            // EntityClickEvent and, when a NameComponent exists, fires its "buttonClick" name
            // events.
            if (entity.GetComponent<ObjectTransform>(ObjectTransform.index) is ObjectTransform transform)
            {
                transform.GetBaseObject().addLBClickListener(() =>
                {
                    GameContext.eventRouter.fireEvent<EntityClickEvent>(new EntityClickEvent(entity));
                    if(entity.GetComponent<NameComponent>(NameComponent.index) is NameComponent nameComponent)
                    {
                        nameComponent.FireNameEvents("buttonClick");
                    }
                });
            }

            // The entity's bind delegate receives this descriptor, once all other binding steps
            // are done.
            EntityBindings callback = entity.GetComponent<EntityBindings>(EntityBindings.index);

            if ( callback != null )
            {
                if ( callback.myOnBindDelegate != null )
                {
                    callback.myOnBindDelegate.Invoke(this);
                }
            }
        }

        public void unbind(ForwardingEntity entity)
        {
            // Returns with an error log when the entity is null or its blackboard value under this
            // binding key is the unbinded marker string.
            if ( entity == null || (EntityUtils.getObjectFromBlackboard(entity, myBindingKey) as Str == SystemStrings.str_unbinded) )
            {
                GameContext.getLogger(LogLevel.logicManager)?.logError("red", "Called GameObjectDescriptor.unbind() for null or unbinded entity " + EntityUtils.getEntityNameForLog(entity));
                return;
            }
            
            // Unbinding runs in the reverse order of bind: the hook first, then features, then the
            // role list removal.
            if (GameObjectDescriptorManager.unbindHook != null)
            {
                GameObjectDescriptorManager.unbindHook.Invoke(entity);
            }

            for (int i = 0; i < myFeatures.Count; i++)
            {
                myFeatures[i].unbind(entity);
            }

            GameContext.gameObjectDescriptorManager._removeRole(myRole, entity);
        }
    }
}
