using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    ///     The game's particle effects, made ready: each a particles object whose particles show the first
    ///     frame of an animator's sequence (or plain ones), with its emission, size and speed set.
    /// </summary>
    public static class ParticlesEffects
    {
        /// <summary>A burst thrown upwards (a work done); the caller plays it.</summary>
        public static ParticlesObject upwardSpray(Str animator, Str sequence)
        {
            return create(animator, sequence, false, 0.2f, 0.2f, 3f, 30f);
        }

        /// <summary>A thin trail following its parent; the caller plays it.</summary>
        public static ParticlesObject trailParticleSystem()
        {
            return create(null, null, true, 0.1f, 0.1f, 0f, 20f);
        }

        /// <summary>A glittering tail (a star of the win popup); the caller plays it.</summary>
        public static ParticlesObject tail(Str animator, Str sequence)
        {
            return create(animator, sequence, true, 0.3f, 0.3f, 0.5f, 15f);
        }

        /// <summary>One flash of lightning each time it is played.</summary>
        public static ParticlesObject autoLightning(Str animator, Str sequence)
        {
            return create(animator, sequence, false, 4f, 8f, 0f, 1f);
        }

        /// <summary>Falling rain, playing: drops of the given size and angle (degrees), intensity (per second) and speed.</summary>
        public static ParticlesObject rain(Str animator, Str sequence, float sizeX, float sizeY, float angle, float intensity, float speed)
        {
            return weather(animator, sequence, sizeX, sizeY, angle, intensity, speed);
        }

        /// <summary>Falling snow, playing: flakes of the given size and angle (degrees), intensity (per second) and speed.</summary>
        public static ParticlesObject snow(Str animator, Str sequence, float sizeX, float sizeY, float angle, float intensity, float speed)
        {
            return weather(animator, sequence, sizeX, sizeY, angle, intensity, speed);
        }

        private static ParticlesObject weather(Str animator, Str sequence, float sizeX, float sizeY, float angle, float intensity, float speed)
        {
            ParticlesObject particles = create(animator, sequence, true, sizeX, sizeY, speed, intensity);
            ParticleSystem.MainModule main = particles.ParticleSystem.main;
            main.startRotation = angle * Mathf.Deg2Rad;
            particles.play();
            return particles;
        }

        private static ParticlesObject create(Str animator, Str sequence, bool loop, float sizeX, float sizeY, float speed, float rate)
        {
            ParticlesObject particles = BaseObject.createObject<ParticlesObject>();
            if (!Str.isNullOrEmpty(animator))
            {
                particles.setTextureFromMA(animator, sequence, 0);
            }
            particles.loop = loop;
            ParticleSystem.MainModule main = particles.ParticleSystem.main;
            main.startSizeX = sizeX;
            main.startSizeY = sizeY;
            main.startSpeed = speed;
            ParticleSystem.EmissionModule emission = particles.ParticleSystem.emission;
            emission.rateOverTime = rate;
            return particles;
        }
    }
}
