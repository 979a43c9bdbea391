/*
 * Builds and stores animation key frames from an editor entity's current state. CreateKeyFrame
 * wraps FillKeyFrame, which snapshots the entity's transform, colour, playback and visibility into
 * tween parameters and a fresh command list. AddKeyFrame then stores the frame in a sequence, and
 * SetVisible can later swap the frame's visibility command.
 */
using TransformParameter = ni.animation.mesh.KeyParameter.TransformParameter;
using ColorParameter = ni.animation.mesh.KeyParameter.ColorParameter;
using BaseObject = ni.game.based.BaseObject;
using ni.animation.mesh;
using ni.utils.str;
using Collections;
using Editor;
using Vector4 = UnityEngine.Vector4;

namespace App
{
public static class KeyFrameUtils
{
    /// <summary>
    /// When the sequence has cameras, the frame goes to each non-null camera entry instead of the
    /// sequence itself, and all of them share the same KeyFrame instance. Otherwise the key frame
    /// list is created on first use with capacity 8.
    /// </summary>
    public static void AddKeyFrame(KeyFrame keyFrame, Sequence sequence)
    {
        if (sequence.myCameras != null)
        {
            for (int i = 0; i < sequence.myCameras.size(); i++)
            {
                if (sequence.myCameras.get(i) != null)
                {
                    AddKeyFrame(keyFrame, sequence.myCameras.get(i));
                }
            }
            return;
        }

        if (sequence.myKeyFrames == null)
            sequence.myKeyFrames = new ActionList<KeyFrame>(8);

        sequence.myKeyFrames.add(keyFrame);
    }

    public static KeyFrame FillKeyFrame(KeyFrame keyFrame, Str partName, Entity entity, int frame = 0)
    {
        // The ObjectTransform is used without a null check, so the entity must have one.
        var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
        BaseObject part = transform.GetBaseObject();
        keyFrame.myPart = part;
        keyFrame.myPartName = partName;
        MeshAnimationComponent meshAnimation = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
        // Frame, sequence name and camera index are set only when the entity has a mesh animation
        // component; without one, the frame argument is not applied.
        if (meshAnimation != null)
        {
            MeshAnimator animator = meshAnimation.Animator();
            keyFrame.myFrame = frame;
            keyFrame.mySequence = animator.getCurrentSequenceName(false);
            keyFrame.myCamera = animator.getCameraIndex();
        }
        var transformParameter = new TransformParameter();
        transformParameter.X = transform.x;
        transformParameter.Y = transform.y;
        transformParameter.Z = transform.z;
        transformParameter.ScaleX = transform.GetScaleX();
        transformParameter.ScaleY = transform.GetScaleY();
        transformParameter.Angle = transform.GetXYAngle();
        transformParameter.XZAngle = transform.GetXZAngle();
        keyFrame.addTweenParameters(transformParameter);
        
        Vector4 tempHSBA = part.rendererHolder.getHSBA();
        Vector4 tempRGBT = part.rendererHolder.getRGBT();
        var colorParameter = new ColorParameter();
        colorParameter.Hue = tempHSBA.x;
        // Saturation and brightness are stored scaled by 100, while hue and alpha are copied as
        // read; for example, a saturation of 0.25 becomes 25.
        colorParameter.Saturation = tempHSBA.y * 100;
        colorParameter.Brightness = tempHSBA.z * 100;
        colorParameter.Alpha = tempHSBA.w;
        colorParameter.RedTint = tempRGBT.x;
        colorParameter.GreenTint = tempRGBT.y;
        colorParameter.BlueTint = tempRGBT.z;
        colorParameter.Tint = tempRGBT.w;
        keyFrame.addTweenParameters(colorParameter);
        // Replaces any earlier command list, so the commands reflect only this snapshot. Play or
        // stop is added only when an AnimationComponent exists, and a visibility command is always
        // added last.
        keyFrame.myCommands = new ActionList<KeyFrameCommand>(8);
        AnimationComponent temPlayable = entity.GetComponent<AnimationComponent>(AnimationComponent.index);
        if (temPlayable != null)
        {
            if (temPlayable.IsPlaying())
                keyFrame.myCommands.add(new PlayCommand());
            else
                keyFrame.myCommands.add(new StopCommand());
        }
        if (part.Visible)
            keyFrame.myCommands.add(new VisibleCommand(true));
        else keyFrame.myCommands.add(new VisibleCommand(false));

        return keyFrame;
    }

    public static KeyFrame CreateKeyFrame(Str partName, Entity entity, int frame = 0)
    {
        return FillKeyFrame(new KeyFrame(), partName, entity, frame);
    }

    /// <summary>
    /// Expects myCommands to exist, as FillKeyFrame creates it. Removes the first command whose
    /// exact type is VisibleCommand, then appends a new one, so the visibility command moves to the
    /// end of the list; when there is none, one is simply added.
    /// </summary>
    public static void SetVisible(KeyFrame keyFrame, bool visible)
    {
        for (int i = 0; i < keyFrame.myCommands.size(); i++)
        {
            if (keyFrame.myCommands.get(i).GetType() == typeof(VisibleCommand))
            {
                keyFrame.myCommands.removeAt(i);
                break;
            }
        }

        if (visible)
            keyFrame.myCommands.add(new VisibleCommand(true));
        else keyFrame.myCommands.add(new VisibleCommand(false));

    }
}
}
