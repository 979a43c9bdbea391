/*
 * Plays or stops a sound for an entity as one step of an action list, configured from JSON.
 * loadFromJson reads the "action" key to choose between playing and stopping. It also reads the
 * path, optional random path options, the repeat count, the delay and the blackboard label.
 * process then calls the static processAudioSource or stopAudioSource. A looping sound's
 * AudioSource is stored in the entity's blackboard under the label, so a later stop action with
 * the same label can find it. The completion callback is always invoked synchronously, so later
 * actions do not wait for the sound to end.
 */
using App;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class PlaySoundAction : ActionBase
    {
        private string mySoundPath;
        public int mySoundCount = 1;
        public Str mySoundLabel;
        public int mySoundDelayBetweenSounds;
        public int sameCountLimit = -1;
        private bool isPlaySound = true;
        public bool mySoundDuringAction;
        private string generateMeshKey;
        /// <summary>
        /// Alternative paths. When this list is non-empty, the soundPath getter ignores the single
        /// path and returns one of these.
        /// </summary>
        private readonly ActionList<string> mySoundPathOptions = new ActionList<string>(8);

        public string soundPath
        {
            get
            {
                // Each read of soundPath draws a new random entry, so two reads can return
                // different paths.
                if (mySoundPathOptions.size() > 0)
                {
                    var value = NIMathUtils.randomNormal(0, mySoundPathOptions.size());
                    return mySoundPathOptions.get(value);
                }

                return mySoundPath;
            }
            set { mySoundPath = value; }
        }

        public override ActionBase createInstance()
        {
            // The copy gets soundPath through the getter, so with options loaded it holds one
            // randomly chosen path. The options list, sameCountLimit, isPlaySound and
            // generateMeshKey are not set and keep their initial values.
            return new PlaySoundAction()
            {
                soundPath = soundPath,
                mySoundLabel = mySoundLabel,
                mySoundDelayBetweenSounds = mySoundDelayBetweenSounds,
                mySoundCount = mySoundCount,
                mySoundDuringAction = mySoundDuringAction
            };
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);

            var actionValue = actionJson.getString("action", "");
            // Only "playSound" means play; any other value, including a missing key, makes this a
            // stop action.
            if (actionValue == "playSound")
            {
                isPlaySound = true;
            }
            else
            {
                isPlaySound = false;
            }

            mySoundLabel = actionJson.getStr("soundLabel", Str.create("loopSound"));
            mySoundPath = actionJson.getString("playSound", "");
            // Each array item is an object whose "playSound" string is appended to the options
            // list.
            var randomSoundPathOptions = actionJson.getArray("randomSoundPathOptions");
            if (randomSoundPathOptions != null)
            {
                for (var i = 0; i < randomSoundPathOptions.size(); i++)
                {
                    var arr = randomSoundPathOptions.getItem(i);
                    mySoundPathOptions.add(arr.getString("playSound", ""));
                }
            }

            mySoundDelayBetweenSounds = actionJson.getInt("soundDelayBetween", 0);
            mySoundCount = actionJson.getInt("soundCount", 1);
            sameCountLimit = actionJson.getInt("sameCountLimit", -1);
            mySoundDuringAction = actionJson.getBool("soundDuringAction", false);
            generateMeshKey = actionJson.getString("meshKeyWithString", "");
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            // Builds the path from the entity's name plus the key; for example, name "door" and
            // key "_open" give "door_open", and a null name leaves only the key. The setter writes
            // the single path, so any loaded random options still take precedence when the path is
            // read.
            if (!string.IsNullOrEmpty(generateMeshKey))
            {
                var nameComponent = entity.GetComponent<NameComponent>(NameComponent.index);
                soundPath = nameComponent.Name?.ToString() + generateMeshKey;
            }

            if (checkAllConditions(entity))
            {
                if (isPlaySound)
                {
                    processAudioSource(entity, soundPath, mySoundCount, mySoundDelayBetweenSounds, mySoundLabel,
                        sameCountLimit);
                }
                else
                {
                    //stop sound once!
                    stopAudioSource(entity, mySoundLabel);
                }
            }

            // Invoked whether or not a sound was played or stopped.
            complete.Invoke();
        }

        /// <summary>
        /// Looks up the AudioSource stored under the label; if the entry is missing or is not an
        /// AudioSource, nothing happens. The blackboard entry itself is left in place.
        /// </summary>
        public static void stopAudioSource(Entity entity, Str soundLabel)
        {
            var soundComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            var source = soundComponent.myBlackboard.get(soundLabel) as AudioSource;
            if (source != null)
            {
                GameContext.audioManager.stopAudioSource(source);
            }
        }

        public static void processAudioSource(Entity entity, string soundPath, int count, int delayBetweenSounds,
            Str soundLabel, int sameCountLimit = -1)
        {
            // A count of zero or less selects the labelled mode. Any previous source under the
            // label is stopped first, so one label never holds two playing sources, and the new
            // source then replaces it.
            if (count <= 0)
            {
                var soundComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                var source = soundComponent.myBlackboard.get(soundLabel) as AudioSource;
                if (source != null)
                {
                    GameContext.audioManager.stopAudioSource(source);
                }

                source = GameContext.audioManager.playSound(soundPath, true, sameCountLimit);
                // Removing the label when playback fails keeps the already stopped source from
                // being found by a later stop.
                if (source == null)
                {
                    soundComponent.myBlackboard.remove(soundLabel);
                    return;
                }

                soundComponent.myBlackboard.set(soundLabel, source);
            }
            else
            {
                // Positive counts play once right away with the fixed arguments false and 3;
                // sameCountLimit is not used on this path.
                var audioSource = GameContext.audioManager.playSound(soundPath, false, 3);
                if (audioSource == null)
                {
                    return;
                }

                // The clip length sets the repeat interval, so without a clip no repeats are
                // scheduled.
                if (audioSource.clip == null)
                {
                    return;
                }

                var period = audioSource.clip.length;
                if (count > 1)
                {
                    // The interval is the clip length times 1000 plus the delay. A 1.5 s clip with
                    // a delay of 200 repeats every 1700; with count 3, the first play happened
                    // above and count - 1 = 2 more are passed to the scheduler.
                    var repeater = GameContext.jobProcessor.Schedule((int) (period * 1000 + delayBetweenSounds),
                        delegate
                        {
                            GameContext.audioManager.playSound(soundPath, false, 8, false);
                        }, "soundRepeater", true, count - 1);

                    // Cancels the repeater when the level object is destroyed.
                    LevelObject.getLevelObject().addDestroyHandler(new HookHandler(() =>
                    {
                        // remove on destroy. 
                        GameContext.jobProcessor.Cancel(repeater);
                    }), null);
                }
            }
        }
    }
}
