using System.Collections.Generic;
using Collections;
using ni.game.based;
using ni.serialization;
using ni.utils.str;

namespace ni.animation.mesh
{
    /// <summary>
    ///     At a frame of a composite's sequence, where a part stands and how it looks (its tween parameters),
    ///     which sequence and camera it shows, and what is done to it once (its commands).
    /// </summary>
    public class KeyFrame
    {
        public int myFrame;
        public BaseObject myPart;
        public Str myPartName;
        public Str mySequence;
        public int myCamera = -1;
        public ActionList<KeyFrameCommand> myCommands;

        private readonly List<KeyParameter> myTweenParameters = new List<KeyParameter>();
        private bool myEntered;

        public void addTweenParameters(KeyParameter parameter)
        {
            myTweenParameters.Add(parameter);
        }

        public void clearTweenParameters()
        {
            myTweenParameters.Clear();
        }

        /// <summary>The part of the animator this key frame is for, found by its name.</summary>
        public BaseObject getPart(MeshAnimator animator)
        {
            return animator.getPart(myPartName);
        }

        /// <summary>Makes the key frame run its sequence, camera and commands again when next reached.</summary>
        public void _reset()
        {
            myEntered = false;
        }

        /// <summary>
        ///     Puts the part where this key frame and the next one (null when none) set it, <paramref name="t"/> of the way
        ///     between them; the first time after a reset, also shows its sequence and camera and runs its commands.
        /// </summary>
        public void apply(KeyFrame next, float t)
        {
            if (myPart == null)
            {
                return;
            }

            if (!myEntered)
            {
                myEntered = true;
                MeshAnimator animator = myPart as MeshAnimator;
                if (animator != null && !Str.isNullOrEmpty(mySequence) && animator.getSequence(mySequence) != null)
                {
                    animator.setSequence(mySequence, SequenceSwitchType.Normal);
                }
                if (animator != null && myCamera >= 0 && myCamera < animator.getCamerasCount())
                {
                    animator.setCameraIndex(myCamera);
                }
                for (int i = 0; myCommands != null && i < myCommands.size(); i++)
                {
                    myCommands.get(i).execute(myPart);
                }
            }

            for (int i = 0; i < myTweenParameters.Count; i++)
            {
                KeyParameter parameter = myTweenParameters[i];
                parameter.apply(myPart, next == null ? null : next.findParameter(parameter), t);
            }
        }

        private KeyParameter findParameter(KeyParameter like)
        {
            for (int i = 0; i < myTweenParameters.Count; i++)
            {
                if (myTweenParameters[i].GetType() == like.GetType())
                {
                    return myTweenParameters[i];
                }
            }
            return null;
        }

        public void serialize(JsonSerializer serializer)
        {
            serializer.add("frame", myFrame);
            serializer.add("part", myPartName ?? Str.Empty);
            serializer.add("sequence", mySequence ?? Str.Empty);
            serializer.add("camera", myCamera);
            JsonSerializer.Array tweens = serializer.addArray("tweens");
            for (int i = 0; i < myTweenParameters.Count; i++)
            {
                myTweenParameters[i].serialize(tweens.addItem());
            }
            JsonSerializer.Array commands = serializer.addArray("commands");
            for (int i = 0; myCommands != null && i < myCommands.size(); i++)
            {
                myCommands.get(i).serialize(commands.addItem());
            }
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myFrame = serializer.getInt("frame");
            myPartName = serializer.getStr("part");
            mySequence = serializer.getStr("sequence");
            myCamera = serializer.getInt("camera", -1);
            JsonSerializer.Array tweens = serializer.getArray("tweens");
            for (int i = 0; tweens != null && i < tweens.size(); i++)
            {
                myTweenParameters.Add(KeyParameter.create(tweens.getItem(i)));
            }
            JsonSerializer.Array commands = serializer.getArray("commands");
            myCommands = new ActionList<KeyFrameCommand>(8);
            for (int i = 0; commands != null && i < commands.size(); i++)
            {
                KeyFrameCommand command = KeyFrameCommand.create(commands.getItem(i));
                if (command != null)
                {
                    myCommands.add(command);
                }
            }
        }
    }
}
