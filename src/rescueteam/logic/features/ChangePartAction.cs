/*
 * Switches, re-times and shows or hides named mesh-animation parts of an entity, as set up in
 * JSON. Once loadFromJson has filled the settings, process walks the entity's animator parts and
 * changes every part whose name matches. It then calls complete whether or not the conditions
 * held.
 */
using System;
using System.Collections.Generic;

using ni.animation.mesh;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using ni.events;
using ni.game.units;

using Editor;

using EditorEvents;

using Tweening;

using Collections;
using UnityEngine;
using Audio;

namespace rescueteam.logic.features {
    public class ChangePartAction : ActionBase {
        private string myPartName;
        private bool isRandomFPS;
        private bool isShow;
        /// <summary>
        /// When true, a part's name must equal partName exactly; when false, any part whose name
        /// contains partName is changed.
        /// </summary>
        private bool searchFoolName = true;

        private Str mySequence;

        public override void loadFromJson(JsonSerializer json) {
            base.loadFromJson(json);
            myPartName = json.getString("partName","");
            mySequence = json.getStr("sequence");
            // When these keys are missing, the action uses exact matching, keeps the FPS unchanged
            // and shows the part.
            searchFoolName = json.getBool("searchFoolName", true);
            isRandomFPS = json.getBool("randomFPS", false);
            isShow = json.getBool("show", true);
        }

        public override ActionBase createInstance() {
            return new ChangePartAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete) {
            base.process(feature, entity, complete);

            if (checkAllConditions(entity)) {
                List<SequencePart> myPart = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator().getParts();

                // Exact mode compares each part's name with a Str built from partName. There is no
                // break, so every part with that name is changed.
                if (searchFoolName) {
                    for (int i = 0; i < myPart.Count; i++) {
                        
                        if (myPart[i].mySequenceName == Str.create(myPartName)) {
                            MeshAnimator m = (MeshAnimator)myPart[i].mySequencePart;
                            if (isRandomFPS) {
                                // The FPS comes from NIMathUtils.randomNormal(10, 20) and is drawn
                                // once for each matching part, so matching parts can end up with
                                // different speeds.
                                m.setSequenceFPS(mySequence, NIMathUtils.randomNormal(10, 20));
                            }
                            // An empty sequence leaves the current animation playing, and only the
                            // FPS and visibility change.
                            if (!Str.isNullOrEmpty(mySequence)) {
                                m.setSequence(mySequence, SequenceSwitchType.Normal);
                            }
                            m.setActive(isShow);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < myPart.Count; i++)
                    {
                        // Substring mode is case sensitive. With partName "arm", parts named "arm"
                        // and "forearm" both match, and an empty partName matches every part.
                        if (myPart[i].mySequenceName.ToString().Contains(myPartName))
                        {
                            MeshAnimator m = (MeshAnimator)myPart[i].mySequencePart;
                            if (isRandomFPS)
                            {
                                m.setSequenceFPS(mySequence, NIMathUtils.randomNormal(10, 20));
                            }
                            if (!Str.isNullOrEmpty(mySequence))
                            {
                                m.setSequence(mySequence, SequenceSwitchType.Normal);
                            }
                            m.setActive(isShow);
                        }
                    }
                }


            }

            // This runs on the single exit path, so the caller is released even when the
            // conditions fail.
            complete();
        
        }
    }
}
