// Stands in for Unity's UnityEngine.ParticleSystem: plays and stops, holds its settings (no particles are simulated or drawn).
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        private bool myLoop = true;
        private ParticleSystemStopAction myStopAction;
        private float myStartSpeed = 5f;
        private float myStartSizeX = 1f;
        private float myStartSizeY = 1f;
        private float myStartRotation;
        private float myRateOverTime = 10f;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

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
            public float startSpeed { get => mySystem.myStartSpeed; set => mySystem.myStartSpeed = value; }
            public float startSizeX { get => mySystem.myStartSizeX; set => mySystem.myStartSizeX = value; }
            public float startSizeY { get => mySystem.myStartSizeY; set => mySystem.myStartSizeY = value; }
            /// <summary>In radians.</summary>
            public float startRotation { get => mySystem.myStartRotation; set => mySystem.myStartRotation = value; }
        }

        /// <summary>The system's emission settings: a view that writes through to the system.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem mySystem;

            internal EmissionModule(ParticleSystem system) { mySystem = system; }

            public float rateOverTime { get => mySystem.myRateOverTime; set => mySystem.myRateOverTime = value; }
        }
    }
}
