/*
 * Creates a snow particle effect, stores it as the level's weather object and attaches it to the
 * level's grid-ground layer. After attaching, it is placed at a fixed local position and tilted 90
 * degrees about x, and then complete is called at once. Any weather object the level held before
 * is replaced in that field.
 */
using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.utils.str;
using ni.serialization;
using ni.utils;
using ni.utils.math;

using Editor;
using Collections;
using EditorEvents;
using Audio;
using UnityEngine;

namespace rescueteam.logic.features
{
    public class StartSnowAction : ActionBase
    {
        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
        }

        public override ActionBase createInstance()
        {
            return new StartSnowAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            LevelObject lo = LevelObject.getLevelObject();
            lo.myWeatherObject = ParticlesEffects.snow(Str.create("partsnow"), Str.create("idle0"), 0.2f, 0.2f, 
                0f,
                15f, 
                2f);

            lo.myWeatherObject.TransformDataComponent.AutoUpdate = false;
            lo.GridgroundLayer.addChild(lo.myWeatherObject,Vector3.zero, false);

            // The local position is set after addChild, which was given Vector3.zero.
            lo.myWeatherObject.transform.localPosition = new Vector3(0f, 6f, -150f);
            lo.myWeatherObject.transform.eulerAngles = new Vector3(90f, 0f,0f);

            complete();
        }
    }
}
