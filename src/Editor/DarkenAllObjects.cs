using App;
using Collections;
using ni.game.based;
using ni.game.based.text;
using ni.game.tutorial;
using Tweening;

namespace Editor
{
    /// <summary>
    ///     Puts the scene into darken mode: every scene object is darkened but those the tutorial
    ///     is showing.
    /// </summary>
    public class DarkenAllObjects
    {
        /// <summary>
        /// Every qualifying object is darkened again on each call, because nothing is tracked
        /// between calls.
        /// </summary>
        public void execute(object context, float deltaTime)
        {
            TutorialManager.isDarkenMode = true;
            IGenericIndexed<Entity> entities = GameContext.entityEngine.getEntities(GameContext.entityEngine.createFilter(typeof(ObjectReference)).build());
            for (int i = 0; i < entities.size(); i++)
            {
                BaseObject baseObject = entities.get(i).GetComponent<ObjectReference>(ObjectReference.index).myBaseObject;
                // Entities without a base object are left as they are, and so are objects the
                // tutorial is currently showing.
                if (baseObject != null && !TutorialManager.getObjects().Contains(baseObject))
                {
                    darken(baseObject, true);
                }
            }
        }

        /// <summary>Darkens (or lights) a scene object: a text its letters, others their rendering.</summary>
        internal static void darken(BaseObject baseObject, bool isDarken)
        {
            // Text objects darken through darkenText rather than setDarken.
            TextObjectTMP text = baseObject as TextObjectTMP;
            if (text != null)
            {
                text.darkenText(isDarken);
            }
            else
            {
                baseObject.setDarken(isDarken);
            }
        }
    }
}
