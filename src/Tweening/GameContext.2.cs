using System;
using App;
using Audio;
using ni.game.based;
using ni.ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tweening
{
    /// <summary>
    ///     The game's shared services that stand on the scene layer: the entity engine, the job processors and the places
    ///     objects go.
    /// </summary>
    public static partial class GameContext
    {
        public static readonly EntityEngine entityEngine = new EntityEngine();

        /// <summary>The job processors: one on real time, one on gameplay time (held while the gameplay is paused).</summary>
        public static readonly FrameJobProcessor jobProcessor = new FrameJobProcessor(false, onJobException);
        public static readonly FrameJobProcessor gameplayProcessor = new FrameJobProcessor(true, onJobException);
        /// <summary>The jobs run off the main thread (saves), and those of the network; each on its own thread, started by the boot.</summary>
        public static readonly AsyncJobProcessor asyncProcessor = new AsyncJobProcessor(onJobException);
        public static readonly AsyncJobProcessor networkProcessor = new AsyncJobProcessor(onJobException);

        /// <summary>Whether a text field has the keys: shortcuts keep off meanwhile.</summary>
        public static bool TEXT_INPUT_MODE => InputFieldObject.isAnyFocused();

        public static readonly CursorManager cursorManager = new CursorManager();

        /// <summary>Advances the game time and runs the jobs that are due; called once a frame.</summary>
        public static void updateTasks()
        {
            GameTime.UpdateDeltaTime(Time.realtimeSinceStartup);
            jobProcessor.Update();
            gameplayProcessor.Update();
        }

        private static void onJobException(Exception exception)
        {
            errorManager.registerException(exception);
        }

        /// <summary>Puts the object at the root of the scene.</summary>
        public static void addObject(BaseObject baseObject)
        {
            baseObject.Parent = null;
        }

        /// <summary>Puts the object at the root of the scene, kept when levels and windows are unloaded.</summary>
        public static void addPersistentObject(BaseObject baseObject)
        {
            baseObject.Parent = null;
            UnityEngine.Object.DontDestroyOnLoad(baseObject.gameObject);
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

        private static ni.core.BaseBootManager myBootManager;

        /// <summary>The boot manager: the game's application object.</summary>
        public static ni.core.BaseBootManager getApp()
        {
            return myBootManager;
        }

        public static void setBootManager(ni.core.BaseBootManager bootManager)
        {
            myBootManager = bootManager;
        }
    }
}
