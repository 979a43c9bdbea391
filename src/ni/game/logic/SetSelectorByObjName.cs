/*
 * Game action that shows or hides selectors on entities found by object name or by role, always
 * under the selector name str_SetSelectorByObjName. loadFromJson reads whether to select, the role
 * and the selector resource. process applies the change for a set object name and for a set role,
 * then completes at once. The static add helpers can also be called directly, and all of them
 * share one filter, tryAddObjectSelector, while removal applies to every found entity.
 */
using System.Collections.Generic;

using UnityEngine;

using ni.events;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using ni.game.logic.features;
using ni.game.based;
using ni.game.logic.workqueue;
using ni.game.logic.actions;
using ni.game.logic;
using Tweening;
using EditorEvents;
using Editor;
using Audio;

namespace ni.game.logic
{
	public class SetSelectorByObjName : ActionBase
	{	
		public static readonly Str str_SetSelectorByObjName = Str.create("SetSelectorByObjName");
		/// <summary>
		/// Default for selectorName. It is passed to ObjectSelector as a custom resource, so by
		/// default the selector keeps its own sequence instead of switching with the entity's
		/// state.
		/// </summary>
		public static readonly Str str_BlueSelector = Str.create( "blueselector");
		
		/// <summary>
		/// True adds selectors and false removes them; the JSON default is true.
		/// </summary>
		bool isSelect = true;
        Str myRoleName;
        Str mySelectorName;
        #region Interface: ActionBase
		public override ActionBase createInstance()
		{
						return new SetSelectorByObjName();
		}
		
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson (json);

			isSelect = json.getBool("isSelect", true);
            myRoleName = json.getStr("roleName");
            mySelectorName = json.getStr("selectorName",str_BlueSelector);
        }
		
		/// <summary>
		/// Name and role are handled independently, so when both are set, both groups change.
		/// complete is called in every case, with no waiting.
		/// </summary>
		public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
		{
			base.process (feature, entity, complete);

			if (!string.IsNullOrEmpty (myObjName.String))
            {
				if ( isSelect )
					addSelectorsToEntitiesWithName(myObjName, mySelectorName);
				else
				    removeSelectorsFromEntitiesWithName(myObjName);
			}
            if (!Str.isNullOrEmpty(myRoleName))
            {
                if (isSelect)
                    addSelectorsToEntitiesWithRole(myRoleName, mySelectorName);
                else
                    removeSelectorsFromEntitiesWithRole(myRoleName);
            }
			complete ();
		}

        #endregion Interface: ActionBase

        public static void addSelectorsToEntitiesWithRole(Str roleName, Str customSelectorResourceName = null)
        {
            List<ForwardingEntity> entities = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(roleName);
            for (int i = 0; i < entities.Count;i++ )
            {
                tryAddObjectSelector(entities[i], customSelectorResourceName);
            }
        }
        /// <summary>
        /// Removal needs no resource name because every selector added by this class shares one
        /// selector-name key.
        /// </summary>
        public static void removeSelectorsFromEntitiesWithRole(Str roleName)
        {
            List<ForwardingEntity> entities = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(roleName);
            for (int i = 0; i < entities.Count; i++)
            {
                ForwardingEntity foundEntity = entities[i];
                ObjectSelector.removeObjectSelector(str_SetSelectorByObjName, foundEntity);
            }
        }
        public static void addSelectorsToEntitiesWithName(Str objName, Str customSelectorResourceName = null)
        {
            List<ForwardingEntity> entities = NameComponent.GetEntitiesByName(objName);
            for (int i = 0; i < entities.Count; i++)
            {
                tryAddObjectSelector(entities[i], customSelectorResourceName);
            }
        }
        /// <summary>
        /// Adds a selector only when the entity's animator exists and is active, the entity has a
        /// descriptor, and the descriptor manager reports the entity bound to that descriptor's
        /// role. ObjectSelector itself ignores entities already selected under this name.
        /// </summary>
        static void tryAddObjectSelector(ForwardingEntity foundEntity, Str customSelectorResourceName = null)
        {
            MeshAnimationComponent renderableComponent = foundEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            if (renderableComponent != null && renderableComponent.Animator() != null && renderableComponent.Animator().isActive())
            {
                EntityBindings obdsC = foundEntity.GetComponent<EntityBindings>(EntityBindings.index);
                if (obdsC != null && obdsC.myGameObjectDescriptor != null)
                {
                    if (GameContext.gameObjectDescriptorManager.isEntityBindedToRole(obdsC.myGameObjectDescriptor.getRole(), foundEntity))
                    {
                        ObjectSelector.addObjectSelector(str_SetSelectorByObjName, foundEntity, customSelectorResourceName);
                    }
                }
            }
        }
        public static void removeSelectorsFromEntitiesWithName(Str objName)
        {
            List<ForwardingEntity> entities = NameComponent.GetEntitiesByName(objName);
            for (int i = 0; i < entities.Count; i++)
            {
                ForwardingEntity foundEntity = entities[i];
                ObjectSelector.removeObjectSelector(str_SetSelectorByObjName, foundEntity);
            }
        }
        /// <summary>
        /// Label-based variant, using the same filter as the name and role versions.
        /// </summary>
        public static void addSelectorsToEntitiesWithLabel(Str label, Str customSelectorResourceName = null)
        {
            List<ForwardingEntity> entities = LabelComponent.GetLabeledEntities(label);
            for (int i = 0; i < entities.Count; i++)
            {
                tryAddObjectSelector(entities[i], customSelectorResourceName);
            }
        }
        public static void removeSelectorsFromEntitiesWithLabel(Str label)
        {
            List<ForwardingEntity> entities = LabelComponent.GetLabeledEntities(label);
            for (int i = 0; i < entities.Count; i++)
            {
                ForwardingEntity foundEntity = entities[i];
                ObjectSelector.removeObjectSelector(str_SetSelectorByObjName, foundEntity);
            }
        }
    }
}
