/*
 * When the game runs as the collectors edition, each sprite with a non-empty path reloads from the
 * same path prefixed with "Extra/", after normal creation.
 */
using ni.game.based;
using ni.utils.str; 
using Tweening;

namespace rescueteam.ui.extra
{
    public class CollectorsSpriteObject : SpriteObject
    {
        protected override void onCreated()
        {
            base.onCreated();
            if (GameSettings.CollectorsEdition() && !Str.isNullOrEmpty(myPath))
            {
                myPath = Str.create("Extra/" + myPath.ToString());
                setSprite(myPath);
            }
        }
    }
}
