/*
 * Holds one prefab instance as a child of this object's transform, loaded by resource path.
 * unSerialize reads the path, the deferred flag and a local offset, and instantiates at once
 * unless the object is deferred. A deferred object waits for the createPrefab scenario action.
 * setFromResource is the single place that instantiates, and it destroys any earlier instance
 * first. serialize copies the live instance's local position back into the offset fields, so moves
 * made after loading are saved.
 */
using UnityEngine;
using ni.serialization;
using ni.utils.debug;
using ni.utils.str;
using Tweening;
using App;
using Contracts;
using EditorEvents2;

namespace ni.game.based {
    public class PrefabObject : BaseObject {
        public PlainMarkerTwo PrefabActivator;

        /// <summary>
        /// Default resource path, used until unSerialize or setFromResource replaces it.
        /// </summary>
        public Str myResPath = Str.create("Prefabs/smoke");

        private GameObject myPrefabInstance;

        /// <summary>
        /// When true, unSerialize skips instantiation and the prefab appears only through
        /// createPrefab.
        /// </summary>
        public bool myIsDeffered;
        /// <summary>
        /// Local X/Y offset applied to the instance on each instantiation; also written back from
        /// the instance on save.
        /// </summary>
        public float myObjectX;
        public float myObjectY;

        protected PrefabObject() {
        }

        protected override void onCreated() {
        }

        public override void serialize(JsonSerializer serializer) {
            serializer.add("class", GetType().ToString());
            serializer.add("resPath", myResPath);
            serializer.add("deffered", myIsDeffered);
            // Reading the live position first means an instance moved after loading is saved where
            // it now stands; with no instance the last loaded offsets are kept.
            if (myPrefabInstance != null) {
                myObjectX = myPrefabInstance.transform.localPosition.x;
                myObjectY = myPrefabInstance.transform.localPosition.y;
                
            }
            // Zero offsets are left out of the JSON; unSerialize defaults missing keys to 0, so
            // the round trip gives the same values.
            if (myObjectX != 0)
                serializer.add("objX", myObjectX);
            if (myObjectY != 0)
                serializer.add("objY", myObjectY);
            serializeTransformData(serializer);
        }

        override public void unSerialize(JsonSerializer serializer) {
            myResPath = serializer.getStr("resPath");
            myIsDeffered = serializer.getBool("deffered", false);
            // The offsets must be read before setFromResource below, because instantiation places
            // the instance at them.
            myObjectX = serializer.getFloat("objX", 0);
            myObjectY = serializer.getFloat("objY", 0);

            if (!myIsDeffered) {
                setFromResource(myResPath);
            }

            unSerializeTransformData(serializer);
            name = serializer.getString("name", "");
            if (name == "BaseObject") name = "PrefabObject";
        }

        //Scenario action
        [ScenarioAction]
        public void createPrefab() {
            setFromResource(myResPath);
        }

        public GameObject getPrefabInstance() {
            return myPrefabInstance;
        }

        public void destroyPrefabInstance() {
            // The field is cleared after destroying, so getPrefabInstance returns null and
            // setFromResource has nothing to destroy.
            destroy(myPrefabInstance);
            myPrefabInstance = null;
        }

        public TPrefabInstance getPrefabInstance<TPrefabInstance>() {
            // Needs a live instance from setFromResource or createPrefab; before that the field is
            // null.
            return myPrefabInstance.GetComponent<TPrefabInstance>();
        }

        public void setFromResource(Str resPath) {
            // Removing the previous instance keeps at most one prefab child per object.
            if (myPrefabInstance != null) {
                destroy(myPrefabInstance);
                myPrefabInstance = null;
            }

            myResPath = resPath;
            ResourceHandle<GameObject> resFinder = GameContext.resourceManager.GetResource<GameObject>(resPath);
            // A missing resource handle raises LoadException; a handle whose object is null is
            // caught by the Guard check.
            if (resFinder == null)
                throw new LoadException("Cannot find resource: " + resPath);

            GameObject go = resFinder.GetObject();
            Guard.NullLocalVariable(go, "go");
            myPrefabInstance = Instantiate(go, transform);
            myPrefabInstance.transform.localPosition = new Vector3(myObjectX, myObjectY, 0);
            // The scale is reset to one regardless of the prefab's own local scale.
            myPrefabInstance.transform.localScale = Vector3.one;
        }
    }
}
