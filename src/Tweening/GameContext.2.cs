using App;
using ni.game.based;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tweening
{
    /// <summary>
    ///     The scene part of the game's shared services: the entity engine and the places objects go.
    /// </summary>
    public static partial class GameContext
    {
        public static readonly EntityEngine entityEngine = new EntityEngine();

        /// <summary>Puts the object at the root of the scene.</summary>
        public static void addObject(BaseObject baseObject)
        {
            baseObject.Parent = null;
        }

        /// <summary>Puts the object at the root of the scene, kept when levels and windows are unloaded.</summary>
        public static void addPersistentObject(BaseObject baseObject)
        {
            baseObject.Parent = null;
            Object.DontDestroyOnLoad(baseObject.gameObject);
        }

        /// <summary>Puts the object at the root of the current level's scene: it goes when the level is unloaded.</summary>
        public static void addToCurrentLevel(BaseObject baseObject)
        {
            baseObject.Parent = null;
            SceneManager.MoveGameObjectToScene(baseObject.gameObject, SceneManager.GetActiveScene());
        }

        public static bool isDestroyed(BaseObject baseObject)
        {
            return baseObject == null || !baseObject.isAlive();
        }
    }
}
