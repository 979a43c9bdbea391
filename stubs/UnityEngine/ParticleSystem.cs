// Stands in for Unity's UnityEngine.ParticleSystem: plays and stops (no particles are simulated or drawn).
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        private bool myLoop = true;
        private ParticleSystemStopAction myStopAction;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;

        /// <summary>Stops; with the Destroy or Disable stop action, the object goes or is deactivated.</summary>
        public void Stop()
        {
            isPlaying = false;
            if (myStopAction == ParticleSystemStopAction.Destroy)
                Destroy(gameObject);
            else if (myStopAction == ParticleSystemStopAction.Disable)
                gameObject.SetActive(false);
        }

        /// <summary>The system's main settings: a view that writes through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem mySystem;

            internal MainModule(ParticleSystem system) { mySystem = system; }

            public bool loop { get => mySystem.myLoop; set => mySystem.myLoop = value; }
            public ParticleSystemStopAction stopAction { get => mySystem.myStopAction; set => mySystem.myStopAction = value; }
        }
    }
}
