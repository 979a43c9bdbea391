/*
 * Registry that maps roles and binding keys to GameObjectDescriptor instances, creates and binds
 * entities for a role, tracks the entities holding each role, and indexes craft recipes.
 * Descriptors are registered under both their role and their binding key. createAndBindEntity
 * builds an entity for a role. bindEntity finds a descriptor from an explicit signature, or else
 * from the entity's animator name, sequence and name component, and replaces any descriptor
 * already held in the entity's EntityBindings component. GameObjectDescriptor.bind and unbind call
 * _addRole and _removeRole, which keep the per-role lists that getEntitiesWithRole returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using ni.game.logic.craft;
using ni.game.logic.features;
using Tweening;
using Collections;
using EditorEvents;
using Editor;
using App;

namespace ni.game.logic
{
    public class GameObjectDescriptorManager
    {        
        public delegate void DelegateBindingHook(ForwardingEntity entity);
        public delegate ForwardingEntity EntityFabric();
        public delegate void EntityFunction(ForwardingEntity entity, Str role);
        /// <summary>
        /// bindHook runs after an entity's features have bound and its role is recorded; unbindHook
        /// runs before any feature unbinds.
        /// </summary>
        public static DelegateBindingHook bindHook;
        public static DelegateBindingHook unbindHook;
        
        /// <summary>
        /// myRoles is keyed by role and myBindings by binding key; registerDescriptor fills both
        /// for each descriptor.
        /// </summary>
        readonly KeyValueMap<Str, GameObjectDescriptor> myRoles = new KeyValueMap<Str, GameObjectDescriptor>();
        readonly KeyValueMap<Str, GameObjectDescriptor> myBindings = new KeyValueMap<Str, GameObjectDescriptor>();
        readonly KeyValueMap<Str, EntityFabric> myFabrics = new KeyValueMap<Str, EntityFabric>();
        readonly KeyValueMap<Str, EntityFunction> myRoleTypeHandlers = new KeyValueMap<Str, EntityFunction>();
        /// <summary>
        /// Holds per-role lists of unwrapped entities, filled by _addRole and emptied by
        /// _removeRole or removeAllRoles.
        /// </summary>
        readonly KeyValueMap<Str, List<ForwardingEntity>> myEntityRoles = new KeyValueMap<Str, List<ForwardingEntity>>();

        readonly KeyValueMap<Str, CraftRecipe> myCraftRecipesByName = new KeyValueMap<Str, CraftRecipe>();
        readonly KeyValueMap<Str, List<CraftRecipe>> myCraftRecipesByType = new KeyValueMap<Str, List<CraftRecipe>>();
        readonly KeyValueMap<Str, CraftRecipe> myCraftRecipesByVarName = new KeyValueMap<Str, CraftRecipe>();
        readonly List<Str> myCraftRecipeTypes = new List<Str>();
        readonly List<CraftRecipe> myCraftRecipes = new List<CraftRecipe>();

        readonly GameObjectDescriptor myEmptyGameObjectDescriptor = new GameObjectDescriptor();

        /// <summary>
        /// Looked up by binding key in getGameObjectDescriptorData.
        /// </summary>
        readonly KeyValueMap<Str, GameObjectDescriptorData> myGameObjectDescriptorData = new KeyValueMap<Str, GameObjectDescriptorData>();
        /// <summary>
        /// Joins the parts with "#" before the sequence and "$" before the object name, skipping
        /// empty parts. For example "tree", "idle", "a" gives "tree#idle$a", and "tree", "", "a"
        /// gives "tree$a".
        /// </summary>
        public static Str createBindingKey(string name, string sequenceName, string objName)
        {
            var bindKey = name;
            if (!string.IsNullOrEmpty(sequenceName))
            {
                bindKey = bindKey+"#"+sequenceName;
            }
            if (!string.IsNullOrEmpty(objName))
            {
                bindKey = bindKey + "$" + objName;
            }

            return Str.create(bindKey);
        }

        /// <summary>
        /// Re-applies one feature of the entity's current descriptor: it always unbinds it and
        /// binds it again only when isBind is true. Passing false detaches the feature. Nothing
        /// happens without an EntityBindings component or a feature of that name.
        /// </summary>
        public static void bindFeature(ForwardingEntity entity, Str featureName, bool isBind = true)
        {
            var descriptor = entity.GetComponent<EntityBindings>(EntityBindings.index);
            if ( null != descriptor )
            {
                var feature = descriptor.myGameObjectDescriptor.getFeature(featureName);
                if ( null != feature )
                {
                    feature.unbind(entity);
                    if ( isBind )
                    {
                        feature.bind(entity);
                    }
                }
            }

        }
        
        /// <summary>
        /// A registered fabric replaces the default animator-based creation in createAndBindEntity
        /// for that role.
        /// </summary>
        public void registerRoleFabric(Str role, EntityFabric fabric)
        {
            myFabrics.set(role, fabric);
        }

        public void registerRoleTypeHandler(Str roleType, EntityFunction handler)
        {
            myRoleTypeHandlers.set(roleType, handler);
        }

        public EntityFunction getRoleTypeHandler(Str roleType)
        {
            return myRoleTypeHandlers.get(roleType);
        }

        public void registerDescriptor(GameObjectDescriptor gameObjectDescriptor)
        {
            myRoles.set(gameObjectDescriptor.getRole(), gameObjectDescriptor);
            myBindings.set(gameObjectDescriptor.getBindingKey(), gameObjectDescriptor);
        }

        public GameObjectDescriptor getDescriptor(Str role)
        {
            return myRoles.get(role);
        }

        public GameObjectDescriptor getEmptyDescriptor()
        {
            return myEmptyGameObjectDescriptor;
        }

        /// <summary>
        /// Clears only the five recipe collections; descriptors, fabrics and role lists are kept.
        /// </summary>
        public void resetCraftRecipes()
        {
            myCraftRecipes.Clear();
            myCraftRecipesByName.clear();
            myCraftRecipesByType.clear();
            myCraftRecipeTypes.Clear();
            myCraftRecipesByVarName.clear();
        }

        public void registerCraftDescriptor(JsonSerializer jsonCraft)
        {
            // Each recipe goes into the full list, the by-name map, the by-type list when it has a
            // type, and the map keyed by its first product's name.
            CraftRecipe recipe = new CraftRecipe();
            recipe.unSerialize(jsonCraft);
            
            Str recipeName = recipe.getName();
            myCraftRecipes.Add(recipe);
            myCraftRecipesByName.set(recipeName, recipe);
            
            Str recipeType = recipe.getType();
            if (!Str.isNullOrEmpty(recipeType))
            {
                List<CraftRecipe> recipesByType = myCraftRecipesByType.get(recipeType);
                if(recipesByType == null)
                {
                    recipesByType = new List<CraftRecipe>();
                    myCraftRecipesByType.set(recipeType, recipesByType);
                    // Types are recorded once, when their first recipe arrives, so this list keeps
                    // first-registration order.
                    myCraftRecipeTypes.Add(recipeType);
                }
                recipesByType.Add(recipe);
            }

            // Expects the recipe to have at least one craft product; only the first product's name
            // is used as the key.
            myCraftRecipesByVarName.set(recipe.getCraftProduct()[0].getName(), recipe);
        }
        
        public List<Str> getCraftRecipeTypes()
        {
            return myCraftRecipeTypes;
        }

        public List<CraftRecipe> getCraftRecipes()
        {
            return myCraftRecipes;
        }
        
        public CraftRecipe getCraftRecipeByName(Str recipeName)
        {
            return myCraftRecipesByName.get(recipeName);
        }

        public List<CraftRecipe> getCraftRecipesByType(Str recipeType)
        {
            return myCraftRecipesByType.get(recipeType);
        }

        public CraftRecipe getCraftRecipesByVarName(Str calcVarName)
        {
            return myCraftRecipesByVarName.get(calcVarName);
        }

        /// <summary>
        /// Returns false for an unknown type and stops at the first recipe whose isAvailable
        /// accepts the access level.
        /// </summary>
        public bool isAnyCraftRecipeAvailable(Str recipeType, int accessLevel)
        {
            List<CraftRecipe> recipes = getCraftRecipesByType(recipeType);
            if (recipes == null)
            {
                return false;
            }
            for (int i = 0; i < recipes.Count; ++i)
            {
                if (recipes[i].isAvailable(accessLevel))
                {
                    return true;
                }
            }

            return false;
        }
        
        public ForwardingEntity createAndBindEntity(Str role, bool bind = true)
        {
            // An unregistered role returns null before anything is created.
            var descriptor = myRoles.get(role);
            if (descriptor == null)
            {
                return null;
            }
            
            
            EntityFabric fabric = myFabrics.get(role);
            ForwardingEntity entity;

            if (fabric != null)
            {
                entity = fabric.Invoke();                
            }
            else
            {
                // Without a fabric, the entity is built from the animator named by the descriptor.
                entity = EELevelObject.createEntityForAnimator(descriptor.getName());
            }

            // The handler registered for the descriptor's role type can adjust the new entity
            // before its sequence is set and it is bound.
            var handler = getRoleTypeHandler(descriptor.getRoleType());
            if (handler != null)
            {
                handler.Invoke(entity, role);
            }
            
            // The descriptor's sequence has to be set before binding, because bindEntity without a
            // signature builds the lookup key from the animator's current sequence.
            entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator().setSequence(descriptor.getSequence(), SequenceSwitchType.New);
            var transformComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            ((EELevelObject)LevelObject.getLevelObject()).GridgroundLayer.addChild(transformComponent.GetBaseObject(), new Vector3(0,0,0), false);
            if (bind)
            {
                this.bindEntity(entity);
            }
            
            return entity;
        }
        
        /// <summary>
        /// Looks up by binding key, not by role.
        /// </summary>
        public GameObjectDescriptor getGameObjectDescriptor(Str descriptorName)
        {
            GameObjectDescriptor result = myBindings.get(descriptorName);
            return result;
        }
        
        
        public void bindEntity(ForwardingEntity entity, Str targetSignature = null, bool isApplySpotBlocker = true)
        {
            GameObjectDescriptor descriptor = null;
            // A non-empty signature is tried first as a binding key; if it matches nothing, the
            // lookup falls back to the entity's own animator data.
            if (targetSignature != null && targetSignature != Str.Empty)
            {
                descriptor = this.getGameObjectDescriptorBySignature(targetSignature);
            }
            if (descriptor == null)
            {
                descriptor = this.getGameObjectDescriptor(entity);
            }

            // An entity with no matching descriptor is left untouched.
            if (descriptor == null)
            {
                return;
            }

            EntityBindings DescriptorComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);
                
            if (DescriptorComponent == null)
            {
                // When the component is not found under its index, a second lookup uses the key
                // the entity engine reports for EntityBindings.
                DescriptorComponent = entity.GetComponent<EntityBindings>(GameContext.entityEngine.getComponentKey<EntityBindings>());
            }
            else if (DescriptorComponent.myGameObjectDescriptor != null)
            {
                // The previous descriptor is unbound first, so its features and role entry are
                // released before the new descriptor binds.
                DescriptorComponent.myGameObjectDescriptor.unbind(entity);
            }

            DescriptorComponent.myGameObjectDescriptor = descriptor;
            descriptor.bind(entity);

            // Spot blocking applies only to spot-blocker descriptors, and callers can skip it with
            // isApplySpotBlocker false.
            if (isApplySpotBlocker && descriptor.isSpotBlocker())
            {
                (LevelObject.getLevelObject() as EELevelObject).blockSpotsForEntity(entity);
            }
        }

        /// <summary>
        /// Returns null when the entity has no MeshAnimationComponent; the NameComponent is
        /// optional and its absence passes null as the object name.
        /// </summary>
        public GameObjectDescriptor getGameObjectDescriptor(ForwardingEntity entity)
        {
            var renderableComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            if (renderableComponent == null)
            {
                return null;
            }
            var namingComponent =  entity.GetComponent<NameComponent>(NameComponent.index);
            return this.getGameObjectDescriptor(renderableComponent.Animator().getName(), 
                renderableComponent.Animator().getCurrentSequenceName(), namingComponent?.NameComponentData);
        }

        public GameObjectDescriptor getGameObjectDescriptorBySignature(Str targetSignature)
        {
            GameObjectDescriptor descriptor = myBindings.get(targetSignature);
            return descriptor;
        }

        /// <summary>
        /// Tries progressively shorter keys. For "tree", "idle", "a" it tries "tree#idle$a", then
        /// the name and sequence joined by "#", then "tree" alone, and returns null if none is
        /// registered.
        /// </summary>
        public GameObjectDescriptor getGameObjectDescriptor(Str name, Str sequence, Str ObjName)
        {
            GameObjectDescriptor descriptor = myBindings.get(createBindingKey(name.String, sequence?.String, ObjName?.String));

            if (descriptor == null)
            {
                descriptor = myBindings.get(Str.create(name.String + "#" + sequence));
                if (descriptor == null)
                {
                    descriptor = myBindings.get(name);
                    if (descriptor == null)
                    {
                        return null;
                    }
                }
            }
            return descriptor;
        }


        public void _addRole(Str role, ForwardingEntity entity)
        {
            var entityCollection = myEntityRoles.get(role);
            if (entityCollection == null)
            {
                entityCollection = new List<ForwardingEntity>();
                myEntityRoles.set(role, entityCollection);
            }
            // Entities are stored unwrapped, so wrapped and unwrapped references count as the same
            // entity. Add does not check for duplicates.
            entityCollection.Add((ForwardingEntity)entity.Unwrap());
        }

        public void _removeRole(Str role, Entity entity)
        {
            var entityCollection = myEntityRoles.get(role);
            // Removes one occurrence of the unwrapped entity, and does nothing when the role has
            // no list.
            entityCollection?.Remove((ForwardingEntity)entity.Unwrap());
        }
        

        public void removeAllRoles()
        {
            // Only forgets role membership; descriptors and bindings stay registered.
            myEntityRoles.clear();
        }
        
        /// <summary>
        /// For an unknown role, an empty list is created and stored, so the caller gets the same
        /// live list that later _addRole calls fill.
        /// </summary>
        public List<ForwardingEntity> getEntitiesWithRole(Str role)
        {
            var entityCollection = myEntityRoles.get(role);
            if (entityCollection == null)
            {
                entityCollection = new List<ForwardingEntity>();
                myEntityRoles.set(role, entityCollection);
            }
            return entityCollection;
        }

        public GameObjectDescriptorData getGameObjectDescriptorData(Str bindingKey)
        {
            return myGameObjectDescriptorData.get(bindingKey);
        }
        
        /// <summary>
        /// Unlike getEntitiesWithRole, this never creates a list; an unknown role gives false.
        /// </summary>
        public bool isEntityBindedToRole(Str role, ForwardingEntity entity)
        {
            var entityCollection = myEntityRoles.get(role);
            return entityCollection != null && entityCollection.Contains((ForwardingEntity)entity.Unwrap());
        }
    }

    public class GameObjectDescriptorData
    {
        public Str Indicator { get; set; }
    }   
}
