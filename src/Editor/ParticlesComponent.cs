/*
 * Holds an entity's particle objects in a list, together with a map from name to particle object.
 * Both collections are created together on first use. Adding under a name that is already taken
 * destroys and replaces the old object. Reset destroys the objects that are still alive and
 * empties both collections.
 */
using App;
using Collections;
using EditorEvents;
using ni.game.based;
using ni.utils.str;

namespace Editor
{
    public class ParticlesComponent : ComponentKey
    {
        private KeyValueMap<Str, ParticlesObject> myParticlesMap;
        private ActionList<ParticlesObject> myParticles;

        public ActionList<ParticlesObject> GetParticles()
        {
            // The map is created together with the list, so a non-null list means the map exists
            // too.
            if (myParticles == null)
            {
                myParticlesMap = new KeyValueMap<Str, ParticlesObject>();
                myParticles = new ActionList<ParticlesObject>(8);
            }

            return myParticles;
        }

        public override void Reset()
        {
            if (myParticles != null)
            {
                for (var i = 0; i < myParticles.size(); i++)
                {
                    ParticlesObject particlesObject = myParticles.get(i);
                    // Only live objects are destroyed, and the list is emptied either way.
                    if (particlesObject.isAlive())
                    {
                        particlesObject.destroy();
                    }
                }

                myParticles.clear();
                myParticlesMap.clear();
            }
        }

        public ParticlesObject FindParticle(Str name)
        {
            if (myParticlesMap != null)
            {
                return myParticlesMap.get(name);
            }

            return null;
        }

        public void AddParticle(Str name, ParticlesObject particlesObject)
        {
            GetParticles();
            // The object already stored under this name is destroyed and taken out of the list, so
            // each name keeps one object.
            ParticlesObject particlesObject2 = myParticlesMap.get(name);
            if (particlesObject2 != null)
            {
                particlesObject2.destroy();
                myParticles.remove(particlesObject2);
            }

            myParticlesMap.set(name, particlesObject);
            myParticles.add(particlesObject);
        }

        public static readonly int index = ComponentMetaRegistry.Register(typeof(ParticlesComponent)).GetIndex();
    }
}
