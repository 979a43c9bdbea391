using System.Collections.Generic;
using App;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.game.based;
using ni.game.logic;
using ni.serialization;
using ni.utils.material;
using ni.utils.str;
using Tweening;
using UnityEngine;
using ni.ui;

namespace ni.animation.mesh
{
    /// <summary>
    ///     A picture that plays sequences of frames cut from an atlas, as its data (AnimatorRegistry) describes them.
    ///     A sequence may be filmed from several cameras ("walk/0".."walk/7" in the data), may have an intro
    ///     ("walkIn"), an outro ("walkOut") and the forms shown when the object appears ("walkNew") or goes ("walkDel").
    ///     A composite draws nothing itself: its parts, other animators, move and change as its key frames say.
    /// </summary>
    public class MeshAnimator : BaseObject, ISceneUpdatable
    {
        private static readonly string[] mySuffixes = { "In", "Out", "New", "Del" };
        private static readonly int[] myTriangles = { 0, 1, 2, 0, 2, 3 };

        private readonly ActionList<Str> mySequenceNames = new ActionList<Str>(8);
        private readonly KeyValueMap<Str, Sequence> mySequences = new KeyValueMap<Str, Sequence>();
        private readonly ActionList<Sequence> myQueue = new ActionList<Sequence>(4);

        private Sequence myMainSequence;
        private Sequence myPlayingSequence;
        private int myCameraIndex;
        private int myFrameIndex;
        private float myTime;
        private bool myComposite;
        private ActionCallback myEndAnimationHook;
        private ActionCallback myStopCallback;
        private Mesh myMesh;
        private AnimationComponent myDeltaTimeUpdaterComponent;

        public MeshAnimator()
        {
            myNeedInternalLayout = false;
        }

        public AnimationComponent DeltaTimeUpdaterComponent
        {
            get { return myDeltaTimeUpdaterComponent; }
        }

        protected override void onBaseObjectConstructed(ForwardingEntity thisEntity)
        {
            thisEntity.GetComponent<NameComponent>(GameContext.entityEngine.getComponentKey<NameComponent>());
            thisEntity.GetComponent<MeshAnimationComponent>(GameContext.entityEngine.getComponentKey<MeshAnimationComponent>()).setAnimator(this);

            myDeltaTimeUpdaterComponent = thisEntity.GetComponent<AnimationComponent>(GameContext.entityEngine.getComponentKey<AnimationComponent>());
            myDeltaTimeUpdaterComponent.Bind(this, true);

            myMesh = new Mesh();
            gameObject.AddComponent<MeshFilter>().mesh = myMesh;
            rendererHolder = new RendererHolder(gameObject.AddComponent<MeshRenderer>(), TransformDataComponent, () => { return true; });
            rendererHolder.allocMaterial("meshAnimator", MaterialUtils.shaderHSBA);
            thisEntity.GetComponent<RendererComponent>(RendererComponent.index).rendererHolder = rendererHolder;
        }

        public override Str getAnimatorType()
        {
            return SystemStrings.str_meshAnimator;
        }

        /// <summary>
        ///     Reads the animator from its object data (its largest picture from minX..maxY when the importer measured it);
        ///     a level or window entry naming a registered object
        ///     ({"class": ..., "name": ...}) reads that object's data first.
        /// </summary>
        public override void unSerialize(JsonSerializer serializer)
        {
            setName(serializer.getStr("name"));
            getEntity().GetComponent<NameComponent>(NameComponent.index).Name = myName;

            if (!Str.isNullOrEmpty(serializer.getStr("class")) && !Str.isNullOrEmpty(myName))
            {
                JsonSerializer registeredData = AnimatorRegistry.getJson(myName);
                if (registeredData != null)
                {
                    unSerialize(registeredData);
                    base._unSerializeImpl(serializer, false);
                    return;
                }
            }

            name = "MA: " + myName;
            myComposite = serializer.getBool("composite");
            if (serializer.hasKey("minX"))
            {
                Vector3 min = new Vector3(serializer.getFloat("minX"), serializer.getFloat("minY"), 0f);
                Vector3 max = new Vector3(serializer.getFloat("maxX"), serializer.getFloat("maxY"), 0f);
                setMaxAABB(new Bounds((min + max) / 2f, max - min));
            }

            Str atlas = serializer.getStr("atlas");
            Texture texture = Str.isNullOrEmpty(atlas) ? null : Resources.Load<Texture>("Common/" + atlas.String);
            rendererHolder.setTexture(texture != null ? texture : new Texture2D(1, 1));

            JsonSerializer.Array sequences = serializer.getArray("sequences");
            for (int i = 0; sequences != null && i < sequences.size(); i++)
            {
                readSequence(sequences.getItem(i));
            }
            linkSequences();

            JsonSerializer.Array parts = serializer.getArray("parts");
            for (int i = 0; parts != null && i < parts.size(); i++)
            {
                JsonSerializer part = parts.getItem(i);
                BaseObject partObject = AnimatorRegistry.createFromResource<BaseObject>(part.getStr("object"), false, false, null, true, true);
                addPart(part.getStr("name"), partObject, Vector3.zero, part.getEnum<PartTypeEnum>("type"), true);
            }

            unSerializeMode(serializer);
            rendererHolder.updateShader();
            if (mySequenceNames.size() > 0)
            {
                setSequence(getDefaultSequence(), SequenceSwitchType.Force);
            }
        }

        /// <summary>Writes the object under its registered name, by which it is read again.</summary>
        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializer.add("name", myName);
        }

        private void readSequence(JsonSerializer data)
        {
            string fullName = data.getString("name");
            int camera = -1;
            int slash = fullName.LastIndexOf('/');
            if (slash != -1 && int.TryParse(fullName.Substring(slash + 1), out camera))
            {
                fullName = fullName.Substring(0, slash);
            }
            Str name = Str.create(fullName);

            Sequence sequence = new Sequence();
            int fps = AnimatorRegistry.getFPSFromRegistry(myName.String, fullName);
            sequence.myFPS = fps != -1 ? fps : data.getInt("fps", 30);
            sequence.myCopyCamera = data.getInt("copyCamera", -1);
            sequence.isOriginalSequence = data.getBool("original");
            sequence.isFlippedSequence = data.getBool("flipped");
            sequence.myFramesCountForComposite = data.getInt("compositeFrames", 0);

            JsonSerializer.Array frames = data.getArray("frames");
            sequence.myFrames = new Frame[frames == null ? 0 : frames.size()];
            for (int i = 0; i < sequence.myFrames.Length; i++)
            {
                sequence.myFrames[i] = AnimatorRegistry.readFrame(frames, i);
            }

            JsonSerializer.Array keyFrames = data.getArray("keyframes");
            if (keyFrames != null)
            {
                sequence.myKeyFrames = new ActionList<KeyFrame>(keyFrames.size());
                for (int i = 0; i < keyFrames.size(); i++)
                {
                    KeyFrame keyFrame = new KeyFrame();
                    keyFrame.unSerialize(keyFrames.getItem(i));
                    sequence.myKeyFrames.add(keyFrame);
                }
            }

            if (camera == -1)
            {
                _sys_addSequence(name, sequence);
                return;
            }

            Sequence cameras = mySequences.get(name);
            if (cameras == null)
            {
                cameras = new Sequence();
                cameras.myCameras = new ActionList<Sequence>(8);
                _sys_addSequence(name, cameras);
            }
            cameras.myFPS = sequence.myFPS;
            cameras.myCameras.set(camera, sequence);
        }

        /// <summary>Gives each sequence its intro, outro, appearing and going forms found by name ("walkIn" for "walk").</summary>
        private void linkSequences()
        {
            for (int i = 0; i < mySequenceNames.size(); i++)
            {
                Str name = mySequenceNames.get(i);
                Sequence sequence = mySequences.get(name);
                for (int s = 0; s < mySuffixes.Length; s++)
                {
                    Sequence form = mySequences.get(Str.create(name.String + mySuffixes[s]));
                    if (form == null)
                    {
                        continue;
                    }
                    form.mainSequence = sequence;
                    form.mainSequenceName = name;
                    switch (s)
                    {
                        case 0: sequence.inSequence = form; break;
                        case 1: sequence.outSequence = form; break;
                        case 2: sequence.newSequence = form; break;
                        default: sequence.delSequence = form; break;
                    }
                }
            }
        }

        public void _sys_addSequence(Str name, Sequence sequence)
        {
            if (!mySequences.containsKey(name))
            {
                mySequenceNames.add(name);
            }
            sequence.myIndex = mySequenceNames.indexOf(name);
            mySequences.set(name, sequence);
        }

        public void _sys_removeSequence(Str name)
        {
            if (!mySequences.remove(name))
            {
                return;
            }
            mySequenceNames.remove(name);
            for (int i = 0; i < mySequenceNames.size(); i++)
            {
                mySequences.get(mySequenceNames.get(i)).myIndex = i;
            }
        }

        /// <summary>A composite draws no frames of its own, only its parts.</summary>
        public void _sys_setComposite(bool composite)
        {
            myComposite = composite;
        }

        /// <summary>The names of the sequences, in the order of the data.</summary>
        public ActionList<Str> getSequences()
        {
            return mySequenceNames;
        }

        /// <summary>A sequence by name; "walk/3" names camera 3 of "walk". Null when there is none.</summary>
        public Sequence getSequence(Str name)
        {
            Sequence sequence = mySequences.get(name);
            int slash = name.String.LastIndexOf('/');
            int camera;
            if (sequence == null && slash != -1 && int.TryParse(name.Substring(slash + 1), out camera))
            {
                Sequence cameras = mySequences.get(Str.create(name.String.Substring(0, slash)));
                return cameras == null || cameras.myCameras == null ? null : cameras.myCameras.get(camera);
            }
            return sequence;
        }

        public Sequence getSequence(int index)
        {
            return mySequences.get(mySequenceNames.get(index));
        }

        public Str getSequenceName(int index)
        {
            return mySequenceNames.get(index);
        }

        /// <summary>The sequence an object shows when nothing else is asked: idle0 when it has one, else the first.</summary>
        public int getDefaultSequence()
        {
            int index = mySequenceNames.indexOf(SystemStrings.str_idle0);
            return index == -1 ? 0 : index;
        }

        public int getCurrentSequenceIndex()
        {
            return myMainSequence == null ? -1 : myMainSequence.myIndex;
        }

        /// <summary>The name of the sequence playing now (an intro, an outro...), or with <paramref name="main"/> of the one asked for.</summary>
        public Str getCurrentSequenceName(bool main = false)
        {
            Sequence sequence = main ? myMainSequence : myPlayingSequence;
            return sequence == null ? Str.Empty : mySequenceNames.get(sequence.myIndex);
        }

        /// <summary>The sequence playing now, with its cameras.</summary>
        public Sequence getBaseSequence()
        {
            return myPlayingSequence;
        }

        /// <summary>The frames playing now: the current camera's of the sequence playing.</summary>
        public Sequence getCurrentSequence()
        {
            return getCameraSequence(myPlayingSequence);
        }

        private Sequence getCameraSequence(Sequence sequence)
        {
            if (sequence == null || sequence.myCameras == null)
            {
                return sequence;
            }
            Sequence camera = sequence.myCameras.get(myCameraIndex);
            for (int i = 0; camera == null && i < sequence.myCameras.size(); i++)
            {
                camera = sequence.myCameras.get(i);
            }
            return camera;
        }

        public void setSequence(int index, SequenceSwitchType switchType = SequenceSwitchType.Normal)
        {
            setSequence(mySequenceNames.get(index), switchType);
        }

        /// <summary>
        ///     Plays a sequence. Normally the sequence playing ends with its outro and the new one starts with its intro;
        ///     New starts it with its appearing form; Force starts it at once. Asking again for the sequence playing changes nothing.
        /// </summary>
        public void setSequence(Str name, SequenceSwitchType switchType = SequenceSwitchType.Normal)
        {
            Sequence target = name == null ? null : mySequences.get(name);
            if (target == null)
            {
                throw new ParseException("No sequence " + name + " in animator " + myName);
            }
            if (switchType == SequenceSwitchType.Normal && target == myMainSequence)
            {
                return;
            }

            myQueue.clear();
            myStopCallback = null;
            if (switchType == SequenceSwitchType.Normal)
            {
                if (myMainSequence != null && myPlayingSequence == myMainSequence && myMainSequence.outSequence != null)
                {
                    myQueue.add(myMainSequence.outSequence);
                }
                if (target.inSequence != null)
                {
                    myQueue.add(target.inSequence);
                }
            }
            else if (switchType == SequenceSwitchType.New && target.newSequence != null)
            {
                myQueue.add(target.newSequence);
            }
            myQueue.add(target);
            myMainSequence = target;
            play(myQueue.removeAt(0));
        }

        private void play(Sequence sequence)
        {
            myPlayingSequence = sequence;
            myTime = 0f;
            _resetKeyFrames(getCurrentSequence());
            showFrame(0);
        }

        /// <summary>Calls the hook each time the sequence asked for comes to its end.</summary>
        public void setEndAnimationHook(ActionCallback hook)
        {
            myEndAnimationHook = hook;
        }

        /// <summary>Plays the outro (or for Del, the going form) of the sequence before the animation stops; true when there is none and it stopped at once.</summary>
        public override bool _sys_stopFinalization(ActionCallback endOfAnimation, SequenceSwitchType sequenceSwitchType = SequenceSwitchType.Normal)
        {
            Sequence last = myMainSequence == null ? null : sequenceSwitchType == SequenceSwitchType.Del ? myMainSequence.delSequence : myMainSequence.outSequence;
            if (last == null)
            {
                if (endOfAnimation != null)
                {
                    endOfAnimation();
                }
                return true;
            }
            myQueue.clear();
            play(last);
            myStopCallback = endOfAnimation;
            return false;
        }

        public override void update(float deltaTime, float gameplayDeltaTime)
        {
            if (!DeltaTimeUpdaterComponent.CanPlay())
            {
                return;
            }
            advance(DeltaTimeUpdaterComponent.GetGameplayTime() ? gameplayDeltaTime : deltaTime);
        }

        /// <summary>Moves the animation on by some seconds: to the next frame at the sequence's fps, at its end to what follows or round again.</summary>
        private void advance(float deltaTime)
        {
            Sequence frames = getCurrentSequence();
            if (frames == null)
            {
                return;
            }
            myTime += deltaTime;
            float fps = frames.myFPS * frames.mySpeedCoeff;
            int count = getFrameCount(frames);
            int frame = fps > 0f ? (int)(myTime * fps) : myFrameIndex;
            if (frame < count)
            {
                if (frame != myFrameIndex)
                {
                    showFrame(frame);
                }
                return;
            }

            Sequence ended = myPlayingSequence;
            if (myQueue.size() > 0)
            {
                float rest = myTime - count / fps;
                play(myQueue.removeAt(0));
                advance(rest);
            }
            else if (myStopCallback != null)
            {
                showFrame(count - 1);
                ActionCallback stopped = myStopCallback;
                myStopCallback = null;
                stopped();
                return;
            }
            else
            {
                myTime = Mathf.Repeat(myTime, count / fps);
                _resetKeyFrames(frames);
                showFrame(Mathf.Min((int)(myTime * fps), count - 1));
            }

            if (ended.endOfAnimationHook != null)
            {
                ended.endOfAnimationHook();
            }
            if (ended == myMainSequence && myEndAnimationHook != null)
            {
                myEndAnimationHook();
            }
        }

        private static int getFrameCount(Sequence frames)
        {
            if (frames.myFramesCountForComposite > 0)
            {
                return frames.myFramesCountForComposite;
            }
            return frames.myFrames == null || frames.myFrames.Length == 0 ? 1 : frames.myFrames.Length;
        }

        /// <summary>Shows a frame of the sequence playing and puts the parts where its key frames say.</summary>
        private void showFrame(int frame)
        {
            myFrameIndex = frame;
            Sequence frames = getCurrentSequence();
            if (frames == null)
            {
                return;
            }
            showPicture();
            applyKeyFrames(frames, frame);
        }

        private void applyKeyFrames(Sequence frames, int frame)
        {
            if (frames.myKeyFrames == null)
            {
                return;
            }
            List<SequencePart> parts = getParts();
            for (int p = 0; p < parts.Count; p++)
            {
                BaseObject part = parts[p].mySequencePart;
                KeyFrame current = null;
                KeyFrame next = null;
                for (int i = 0; i < frames.myKeyFrames.size(); i++)
                {
                    KeyFrame keyFrame = frames.myKeyFrames.get(i);
                    if (keyFrame.myPart == null)
                    {
                        keyFrame.myPart = keyFrame.getPart(this);
                    }
                    if (keyFrame.myPart != part)
                    {
                        continue;
                    }
                    if (keyFrame.myFrame <= frame && (current == null || keyFrame.myFrame > current.myFrame))
                    {
                        current = keyFrame;
                    }
                    else if (keyFrame.myFrame > frame && (next == null || keyFrame.myFrame < next.myFrame))
                    {
                        next = keyFrame;
                    }
                }
                if (current != null)
                {
                    current.apply(next, next == null ? 0f : (frame - current.myFrame) / (float)(next.myFrame - current.myFrame));
                }
            }
        }

        /// <summary>Shows a frame of the current sequence, its key frames run again.</summary>
        public void setFrame(int frame)
        {
            Sequence frames = getCurrentSequence();
            if (frames == null)
            {
                return;
            }
            frame = Mathf.Clamp(frame, 0, getFrameCount(frames) - 1);
            float fps = frames.myFPS * frames.mySpeedCoeff;
            myTime = fps > 0f ? frame / fps : 0f;
            _resetKeyFrames(frames);
            showFrame(frame);
        }

        public int getCurrentSequenceFrame()
        {
            return myFrameIndex;
        }

        public int SequenceFrameCount
        {
            get
            {
                Sequence frames = getCurrentSequence();
                return frames == null ? 0 : getFrameCount(frames);
            }
        }

        /// <summary>Makes the key frames of a sequence run their sequences and commands again when reached.</summary>
        public void _resetKeyFrames(Sequence sequence)
        {
            if (sequence != null && sequence.myKeyFrames != null)
            {
                sequence._resetKeyFrames();
            }
        }

        /// <summary>How long a sequence plays once, in seconds; 0 for a sequence it has not.</summary>
        public float getSequenceDuration(Str name)
        {
            Sequence frames = getCameraSequence(mySequences.get(name));
            if (frames == null || frames.myFPS <= 0f)
            {
                return 0f;
            }
            return getFrameCount(frames) / (frames.myFPS * frames.mySpeedCoeff);
        }

        /// <summary>Makes the intro of a sequence last the given milliseconds.</summary>
        public void setInSequenceLength(Str name, int length)
        {
            Sequence sequence = mySequences.get(name);
            if (sequence == null || sequence.inSequence == null || length <= 0)
            {
                return;
            }
            forEachCamera(sequence.inSequence, frames => frames.mySpeedCoeff = getFrameCount(frames) / frames.myFPS * 1000f / length);
        }

        public float getCurrentSequenceFPS()
        {
            Sequence frames = getCurrentSequence();
            return frames == null ? 0f : frames.myFPS;
        }

        public void setCurrentSequenceFPS(float fps)
        {
            if (myMainSequence != null)
            {
                forEachCamera(myMainSequence, frames => frames.myFPS = fps);
            }
        }

        public void setSequenceFPS(Str name, float fps)
        {
            Sequence sequence = mySequences.get(name);
            if (sequence != null)
            {
                forEachCamera(sequence, frames => frames.myFPS = fps);
            }
        }

        private static void forEachCamera(Sequence sequence, System.Action<Sequence> action)
        {
            action(sequence);
            for (int i = 0; sequence.myCameras != null && i < sequence.myCameras.size(); i++)
            {
                if (sequence.myCameras.get(i) != null)
                {
                    action(sequence.myCameras.get(i));
                }
            }
        }

        /// <summary>How many cameras the sequence playing was filmed from (0 for one without cameras).</summary>
        public int getCamerasCount()
        {
            Sequence sequence = myPlayingSequence ?? myMainSequence;
            return sequence == null || sequence.myCameras == null ? 0 : sequence.myCameras.size();
        }

        public int getCameraIndex()
        {
            return myCameraIndex;
        }

        /// <summary>Shows the sequence from another camera, at the same frame.</summary>
        public void setCameraIndex(int index)
        {
            if (index == myCameraIndex)
            {
                return;
            }
            myCameraIndex = index;
            if (myPlayingSequence != null && myPlayingSequence.myCameras != null)
            {
                setFrame(myFrameIndex);
            }
        }

        /// <summary>The part drawn as the object's shadow, null when it has none.</summary>
        public BaseObject getShadow()
        {
            List<SequencePart> parts = getParts();
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i].mySequencePart.PartType == PartTypeEnum.shadow)
                {
                    return parts[i].mySequencePart;
                }
            }
            return null;
        }

        public Mesh getMesh()
        {
            return myMesh;
        }

        /// <summary>The left of the object's largest box as its transform data scales it (mirrored too).</summary>
        public float getBoundsMinX(ObjectTransform transformData)
        {
            Bounds aabb = calculateMaxAABB();
            return Mathf.Min(aabb.min.x * transformData.GetScaleX(), aabb.max.x * transformData.GetScaleX());
        }

        public float getBoundsMaxX(ObjectTransform transformData)
        {
            Bounds aabb = calculateMaxAABB();
            return Mathf.Max(aabb.min.x * transformData.GetScaleX(), aabb.max.x * transformData.GetScaleX());
        }

        public float getBoundsMaxY(ObjectTransform transformData)
        {
            Bounds aabb = calculateMaxAABB();
            return Mathf.Max(aabb.min.y * transformData.GetScaleY(), aabb.max.y * transformData.GetScaleY());
        }

        /// <summary>Keeps in a level the frame an animation stands still on and the fog layers.</summary>
        public void serializeExtra(JsonSerializer serializer)
        {
            if (!DeltaTimeUpdaterComponent.IsPlaying() && myFrameIndex != 0)
            {
                serializer.add("frame", myFrameIndex);
            }
            if (myMode == Mode.FOW)
            {
                JsonSerializer.Array layers = serializer.addArray("fow");
                for (int l = 0; l < myFOWLayers.Count; l++)
                {
                    byte[] alphas = new byte[myFOWLayers[l].Length];
                    for (int v = 0; v < alphas.Length; v++)
                    {
                        alphas[v] = (byte)(myFOWLayers[l][v] * 255f);
                    }
                    layers.addItem().add("alphas", System.Convert.ToBase64String(alphas));
                }
            }
        }

        public void unSerializeExtra(JsonSerializer serializer)
        {
            if (serializer.hasKey("frame"))
            {
                setFrame(serializer.getInt("frame"));
            }
            JsonSerializer.Array layers = serializer.getArray("fow");
            if (layers != null)
            {
                _sys_setMode(Mode.FOW);
                _sys_setFOWInfo();
                for (int l = 0; l < layers.size(); l++)
                {
                    addFOWLayer();
                    byte[] alphas = System.Convert.FromBase64String(layers.getItem(l).getString("alphas"));
                    for (int v = 0; v < alphas.Length && v < myFOWColors.Length; v++)
                    {
                        myFOWLayers[l][v] = alphas[v] / 255f;
                    }
                }
                applyFOWColors();
            }
        }

        public enum Mode
        {
            Normal,
            Window,
            Multiline,
            FOW
        }

        private Mode myMode = Mode.Normal;
        private float[] myMultilineWidths = new float[4];
        private float[] myMultilineHeights = new float[4];
        private float[] myMultilineUVX = { 0f, 1f / 3f, 2f / 3f, 1f };
        private float[] myMultilineUVY = { 0f, 1f / 3f, 2f / 3f, 1f };
        private static readonly float[] myPanelCut = { 0f, 0.5f, 0.5f, 1f };
        /// <summary>The side of a fog grid cell, about.</summary>
        private const float FOW_CELL = 0.2f;
        /// <summary>Per fog layer, per grid vertex: 1 where the layer leaves the fog, down to 0 where it clears it.</summary>
        private readonly List<float[]> myFOWLayers = new List<float[]>();
        /// <summary>Per fog layer, how far it is not yet cleared (1 until clearFOWLayer takes it towards 0).</summary>
        private readonly List<float> myFOWUncleared = new List<float>();
        private Color32[] myFOWColors;

        public Mode getMode()
        {
            return myMode;
        }

        public void _sys_setMode(Mode mode)
        {
            myMode = mode;
            rendererHolder.useFOW = mode == Mode.FOW;
            rendererHolder.updateShader();
            showFrame(myFrameIndex);
        }

        /// <summary>The widths and heights of the parts (from index 1).</summary>
        public void _sys_setMultilineInfo(float[] widths, float[] heights)
        {
            myMultilineWidths = widths;
            myMultilineHeights = heights;
        }

        /// <summary>Where the frame is cut: parts of its picture across, and down from its top.</summary>
        public void _sys_setMultilineUVs(float[] uvx, float[] uvy)
        {
            myMultilineUVX = uvx;
            myMultilineUVY = uvy;
        }

        public float getPartWidth(int part)
        {
            return myMultilineWidths[part];
        }

        public void setPartWidth(int part, float width)
        {
            myMultilineWidths[part] = width;
        }

        public void setPartHeight(int part, float height)
        {
            myMultilineHeights[part] = height;
        }

        public override float getWindowWidth()
        {
            return myMode == Mode.Multiline ? sum(myMultilineWidths) : base.getWindowWidth();
        }

        public override float getWindowHeight()
        {
            return myMode == Mode.Multiline ? sum(myMultilineHeights) : base.getWindowHeight();
        }

        /// <summary>In Multiline mode the middle column stretches to make the picture that wide.</summary>
        public override void setWindowWidth(float width)
        {
            base.setWindowWidth(width);
            if (myMode == Mode.Multiline)
            {
                int middle = myMultilineWidths.Length / 2;
                myMultilineWidths[middle] = Mathf.Max(0f, width - sum(myMultilineWidths) + myMultilineWidths[middle]);
            }
            showPicture();
        }

        public override void setWindowHeight(float height)
        {
            base.setWindowHeight(height);
            if (myMode == Mode.Multiline)
            {
                int middle = myMultilineHeights.Length / 2;
                myMultilineHeights[middle] = Mathf.Max(0f, height - sum(myMultilineHeights) + myMultilineHeights[middle]);
            }
            showPicture();
        }

        public override void setWindowX(float x)
        {
            base.setWindowX(x);
            showPicture();
        }

        public override void setWindowY(float y)
        {
            base.setWindowY(y);
            showPicture();
        }

        private static float sum(float[] sizes)
        {
            return Multiline.sum(sizes, sizes.Length - 1);
        }

        /// <summary>Draws the frame again with the parts' sizes as they are now.</summary>
        protected override void onApplyModifications()
        {
            showFrame(myFrameIndex);
        }

        /// <summary>The picture of the frame shown now, null when the sequence has none.</summary>
        private Frame getPicture()
        {
            Sequence frames = getCurrentSequence();
            if (frames == null || frames.myFrames == null || frames.myFrames.Length == 0)
            {
                return null;
            }
            return frames.myFrames[Mathf.Min(myFrameIndex, frames.myFrames.Length - 1)];
        }

        /// <summary>Draws the frame shown now as the mode says (a composite draws none).</summary>
        private void showPicture()
        {
            Frame picture = getPicture();
            if (myComposite || picture == null)
            {
                return;
            }
            if (myMode == Mode.Multiline)
            {
                showParts(picture, myMultilineUVX, myMultilineUVY, myMultilineWidths, myMultilineHeights, 0f, 0f);
            }
            else if (myMode == Mode.Window)
            {
                showParts(picture, myPanelCut, myPanelCut, getPanelSizes(picture.mySize.x, getWindowWidth()), getPanelSizes(picture.mySize.y, getWindowHeight()), getWindowX(), getWindowY());
            }
            else if (myMode == Mode.FOW && myFOWColors != null)
            {
                float[] cutX = getFOWCut(picture.mySize.x);
                float[] cutY = getFOWCut(picture.mySize.y);
                showParts(picture, cutX, cutY, getPartSizes(cutX, picture.mySize.x), getPartSizes(cutY, picture.mySize.y), picture.vertices[1].x, -picture.vertices[1].y);
                applyFOWColors();
            }
            else
            {
                myMesh.vertices = picture.vertices;
                myMesh.uv = picture.uv;
                myMesh.triangles = myTriangles;
            }
        }

        /// <summary>Draws the picture cut in parts as a Multiline does, its top-left corner at (x, -y).</summary>
        private void showParts(Frame picture, float[] cutX, float[] cutY, float[] widths, float[] heights, float x, float y)
        {
            float[] uvx;
            float[] uvy;
            Multiline.cutFrame(picture, cutX, cutY, out uvx, out uvy);
            Multiline.buildMesh(myMesh, widths.Length - 1, heights.Length - 1, widths, heights, uvx, uvy);
            Vector3[] vertices = myMesh.vertices;
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] += new Vector3(x, -y, 0f);
            }
            myMesh.vertices = vertices;
        }

        /// <summary>A window side's parts: the corners each half the picture (less when the window is smaller), the middle the rest.</summary>
        private static float[] getPanelSizes(float pictureSize, float windowSize)
        {
            float corner = Mathf.Min(pictureSize, windowSize) / 2f;
            return new[] { 0f, corner, windowSize - 2f * corner, corner };
        }

        private static float[] getPartSizes(float[] cut, float size)
        {
            float[] sizes = new float[cut.Length];
            for (int i = 1; i < cut.Length; i++)
            {
                sizes[i] = (cut[i] - cut[i - 1]) * size;
            }
            return sizes;
        }

        /// <summary>Where a fog grid cuts a side of the picture: evenly, about every FOW_CELL.</summary>
        private static float[] getFOWCut(float size)
        {
            float[] cut = new float[Mathf.Max(1, Mathf.CeilToInt(size / FOW_CELL)) + 1];
            for (int i = 1; i < cut.Length; i++)
            {
                cut[i] = i / (float)(cut.Length - 1);
            }
            return cut;
        }

        /// <summary>Makes the fog grid over the frame shown now, without layers.</summary>
        public void _sys_setFOWInfo()
        {
            Frame picture = getPicture();
            myFOWLayers.Clear();
            myFOWUncleared.Clear();
            myFOWColors = new Color32[(getFOWCut(picture.mySize.x).Length - 1) * (getFOWCut(picture.mySize.y).Length - 1) * 4];
            showPicture();
        }

        /// <summary>The colours of the fog grid's vertices, for the editor to fill and give the mesh.</summary>
        public Color32[] getFOWColorsBuffer()
        {
            return myFOWColors;
        }

        public int getFOWColorLayersCount()
        {
            return myFOWLayers.Count;
        }

        public float[] getFOWColorLayer(int index)
        {
            return myFOWLayers[index];
        }

        /// <summary>Adds a layer that clears nothing yet.</summary>
        public void addFOWLayer()
        {
            float[] layer = new float[myFOWColors.Length];
            for (int i = 0; i < layer.Length; i++)
            {
                layer[i] = 1f;
            }
            myFOWLayers.Add(layer);
            myFOWUncleared.Add(1f);
        }

        public void removeFOWLayer(int index)
        {
            myFOWLayers.RemoveAt(index);
            myFOWUncleared.RemoveAt(index);
        }

        /// <summary>Clears the fog where the layer says, as far as <paramref name="uncleared"/> (1 nothing .. 0 all) leaves it.</summary>
        public void clearFOWLayer(int index, float uncleared)
        {
            myFOWUncleared[index] = uncleared;
            applyFOWColors();
        }

        /// <summary>Each vertex of the fog is as dark as the layer clearing it most leaves it.</summary>
        private void applyFOWColors()
        {
            for (int v = 0; v < myFOWColors.Length; v++)
            {
                float alpha = 1f;
                for (int l = 0; l < myFOWLayers.Count; l++)
                {
                    alpha = Mathf.Min(alpha, Mathf.Lerp(myFOWLayers[l][v], 1f, myFOWUncleared[l]));
                }
                myFOWColors[v] = new Color32(0, 0, 0, (byte)(alpha * 255f));
            }
            myMesh.colors32 = myFOWColors;
        }

        private void unSerializeMode(JsonSerializer serializer)
        {
            if (!serializer.hasKey("mode"))
            {
                return;
            }
            myMode = serializer.getEnum<Mode>("mode");
            myMultilineWidths = Multiline.readFloats(serializer, "multilineWidths", myMultilineWidths);
            myMultilineHeights = Multiline.readFloats(serializer, "multilineHeights", myMultilineHeights);
            myMultilineUVX = Multiline.readFloats(serializer, "multilineUVX", myMultilineUVX);
            myMultilineUVY = Multiline.readFloats(serializer, "multilineUVY", myMultilineUVY);
        }
    }
}
