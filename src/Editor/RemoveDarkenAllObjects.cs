/*
 * Clears the tutorial darken flag, then walks every entity matched by an ObjectReference filter
 * and undarkens each one's base object, skipping entities whose reference holds none.
 */
using App;
using Collections;
using ni.game.based;
using ni.game.tutorial;
using Tweening;

namespace Editor
{
    /// <summary>Ends darken mode: every scene object is lit again.</summary>
    public class RemoveDarkenAllObjects
    {
        public void execute(object context, float deltaTime)
        {
            TutorialManager.isDarkenMode = false;
            IGenericIndexed<Entity> entities = GameContext.entityEngine.getEntities(GameContext.entityEngine.createFilter(typeof(ObjectReference)).build());
            for (int i = 0; i < entities.size(); i++)
            {
                BaseObject baseObject = entities.get(i).GetComponent<ObjectReference>(ObjectReference.index).myBaseObject;
                if (baseObject != null)
                {
                    // Passing false undoes the darkening for this object.
                    DarkenAllObjects.darken(baseObject, false);
                }
            }
        }
    }
}
