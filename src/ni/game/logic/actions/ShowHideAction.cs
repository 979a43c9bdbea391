/*
 * Shows or hides once the entity passes the action's conditions, and calls complete in every case,
 * so a following action runs whether or not anything changed.
 */
using System.Collections.Generic;
using Audio;
using Editor;
using EditorEvents;
using ni.game.logic.features;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
    /// <summary>Shows or hides the entities named objName, or the entity itself when no name is given.</summary>
    public class ShowHideAction : ActionBase
    {
        private readonly bool myIsShow;

        /// <summary>
        /// True shows, false hides; one class serves both actions.
        /// </summary>
        public ShowHideAction(bool isShow)
        {
            myIsShow = isShow;
        }

        public override ActionBase createInstance()
        {
            return new ShowHideAction(myIsShow);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                if (Str.isNullOrEmpty(myObjName))
                {
                    showHide(entity);
                }
                else
                {
                    // Every entity listed under the name is shown or hidden; an empty list does
                    // nothing.
                    List<ForwardingEntity> entities = NameComponent.GetOrCreateNamedEntities(myObjName);
                    for (int i = 0; i < entities.Count; i++)
                    {
                        showHide(entities[i]);
                    }
                }
            }
            complete();
        }

        private void showHide(ForwardingEntity entity)
        {
            // Entities that are not valid are skipped, not reported.
            if (EntityUtils.isEntityValid(entity))
            {
                EntityUtils.showEntity(myIsShow, entity);
            }
        }
    }
}
