using EditorEvents;
using ni.game.based.ui;
using Tweening;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    ///     The scene's part of a frame: mouse input on the scene objects, the entity engine's systems,
    ///     then the hover events of the level entities entered and left during the frame.
    /// </summary>
    public static class FrameUpdater
    {
        /// <summary>The level entity the mouse entered this frame, told to listeners at the end of the update.</summary>
        public static ForwardingEntity ENTITY_ENTERED;

        /// <summary>The level entity the mouse left this frame.</summary>
        public static ForwardingEntity ENTITY_LEFT;

        public static void update()
        {
            BaseObject.processMouse(GameContext.getCamera());
            GameContext.entityEngine.update(Time.deltaTime);
            if (ENTITY_LEFT != null)
            {
                ForwardingEntity left = ENTITY_LEFT;
                ENTITY_LEFT = null;
                GameContext.eventRouter.fireEvent(new EntityHoverLeaveEvent(left));
            }
            if (ENTITY_ENTERED != null)
            {
                ForwardingEntity entered = ENTITY_ENTERED;
                ENTITY_ENTERED = null;
                GameContext.eventRouter.fireEvent(new EntityHoverEnterEvent(entered));
            }
        }

        /// <summary>The buttons' hover sound, for objects hovered like buttons.</summary>
        public static void playHoverSound()
        {
            NIButtonBase.playSound(GameSettings.DefaultButtonHoverSound);
        }
    }
}
