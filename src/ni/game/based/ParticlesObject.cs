/*
 * Wraps a Unity ParticleSystem as a scene object. onCreated adds the system, caches its main
 * module and renderer, and routes that renderer through a RendererHolder, which is also stored on
 * the entity's RendererComponent. The texture and shader setters change material, texture, UVs and
 * blend factors on that holder, and the texture setters finish with updateShader. serialize writes
 * only the class name and transform data, so particle settings are not part of the saved JSON.
 */
using UnityEngine;
using UnityEngine.Rendering;
using ni.animation;
using ni.serialization;
using ni.utils.material;
using ni.utils.str;
using Tweening;
using Editor;

namespace ni.game.based {
    public class ParticlesObject : BaseObject {

        private ParticleSystem myParticleSystem;
        private ParticleSystem.MainModule myMainModule;
        private ParticleSystemRenderer myRenderer;

        protected override void onCreated()
        {
            // The system is added first because the main module and the ParticleSystemRenderer
            // used below both come from it.
            myParticleSystem = addComponent<ParticleSystem>();
            // MainModule is a struct handle onto the native system, so writing through this cached
            // copy, as the loop setter does, changes the live system.
            myMainModule = myParticleSystem.main;
            myRenderer = myParticleSystem.GetComponent<ParticleSystemRenderer>();

            rendererHolder = new RendererHolder(myRenderer, TransformDataComponent, () => true);
            // The entity's RendererComponent is pointed at the same holder, so code working
            // through the entity sees this particle renderer.
            getEntity().GetComponent<RendererComponent>(RendererComponent.index).rendererHolder = rendererHolder;
            // Starts with an HSBA-shader material under the "ParticleSystem" key; setShader and
            // setTextureFromMA allocate under a separate "particles" key.
            rendererHolder.allocMaterial("ParticleSystem", MaterialUtils.shaderHSBA);
        }

        public void setShader(Shader shader) {
            rendererHolder.allocMaterial("particles", shader);
        }

        public void setTexture(Str textureName, int srcMode = (int)BlendMode.SrcAlpha, int dstMode = (int)BlendMode.OneMinusSrcAlpha) {
            var tex2D = GameContext.resourceManager.GetResource<Texture>(textureName);
            rendererHolder.setTexture(tex2D.GetObject());
            rendererHolder.SrcMode = srcMode;
            rendererHolder.DstMode = dstMode;
            // Blend factors are assigned before updateShader so the rebuilt shader state uses
            // them, for example SrcAlpha / OneMinusSrcAlpha for ordinary alpha blending.
            rendererHolder.updateShader();
        }

        public void setTextureFromMA(Str maName, Str sequence, int frameIndex, int srcMode = (int)BlendMode.SrcAlpha, int dstMode = (int)BlendMode.OneMinusSrcAlpha) {
            // The UV-particles shader is allocated before the lookup, so even when the registry
            // has no entry the material is switched and the blend modes below are still applied.
            rendererHolder.allocMaterial("particles", MaterialUtils.shaderUVParticles);

            JsonSerializer maJson = AnimatorRegistry.getJson(maName);
            if (maJson != null) {
                Str atlasName = maJson.getStr("atlas");
                var tex2D = GameContext.resourceManager.GetResource<Texture>(atlasName);

                rendererHolder.setTexture(tex2D.GetObject());

                var serSequence = AnimatorRegistry.getSequenceSerializer(maJson, sequence);
                var serFrames = serSequence.getArray("frames");
                var frame = AnimatorRegistry.readFrame(serFrames, frameIndex);

                // setUVs takes the minimum and maximum corners: a frame at UV (0.5, 0.25) with
                // size (0.25, 0.25) gives (0.5, 0.25) to (0.75, 0.5).
                rendererHolder.setUVs(frame.myUV.x, frame.myUV.y, frame.myUV.x + frame.myUVSize.x, frame.myUV.y + frame.myUVSize.y);

            } else
                GameContext.getLogger(LogLevel.debug)?.warn("red", "Cannot find serializer for " + maName);

            rendererHolder.SrcMode = srcMode;
            rendererHolder.DstMode = dstMode;
            rendererHolder.updateShader();
        }

        public bool isStopActionDestroy() {
            return ParticleSystem.main.stopAction == ParticleSystemStopAction.Destroy;
        }

        public void play() {
            // Play is only called when the system is not already playing, so repeated calls leave
            // a running system alone.
            if (!myParticleSystem.isPlaying) myParticleSystem.Play();
        }

        public void stop() {
            myParticleSystem.Stop();
        }

        public ParticleSystem ParticleSystem {
            get {return myParticleSystem;}
        }

        public bool loop {
            get { return myMainModule.loop; }
            set { myMainModule.loop = value; }
        }

        override public void serialize(JsonSerializer serializer) {
            serializer.add("class", GetType().ToString());
            serializeTransformData(serializer);
        }

        override public void unSerialize(JsonSerializer serializer) {
            unSerializeTransformData(serializer);
            name = serializer.getString("name", "");
            // A saved generic name is replaced with this concrete class name.
            if (name == "BaseObject") name = "ParticlesObject";
        }
    }
}
