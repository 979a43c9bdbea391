/*
 * Animates a hierarchy of textured quads along key-pointed splines. Deserialization allocates an
 * HSBA material on the animator's renderer holder, loads the atlas texture, and recursively turns
 * the "images" JSON tree into child SplineFrame objects, each with a one-quad mesh and a renderer
 * copied from the parent material. Each update turns accumulated time into a 0 to 1 phase, and
 * every frame interpolates its position, alpha, scale and angle from that phase. Collision uses
 * one mesh combined from all frame meshes, and shader updates push the parent's texture and colour
 * settings to every frame.
 */
using UnityEngine;
using Tweening;
using EditorEvents;
using EditorEvents2;
using App;
using Editor;
using Collections;
using ni.utils.mesh;
using ni.utils.material;

namespace ni.animation.mesh
{
    public class SplineAnimator : ni.game.based.BaseObject, ISceneUpdatable
    {
        public SplineAnimator()
        {
            myNeedInternalLayout = false;
        }

        public AnimationComponent DeltaTimeUpdaterComponent
        {
            get
            {
                return myDeltaTimeUpdaterComponent;
            }
        }

        /// <summary>
        /// One spline sample. Its time is compared against the normalized phase that
        /// SplineAnimator.update passes in, so times are fractions of the cycle.
        /// </summary>
        private class KeyPoint
        {
            public float time;
            public float x;
            public float y;
            public float angle;
            public float alpha;
            public float scaleX;
            public float scaleY;
            public Transform myTransform;
        }

        public class SplineFrame : ni.game.based.BaseObject
        {
            private Mesh myMesh;
            private Frame myFrame;
            private KeyPoint[] myKeyPoints;

            public Frame getFrame()
            {
                return myFrame;
            }

            protected override void onDestroyEvent()
            {
                MeshUtils.freeMesh(myMesh);
            }

            /// <summary>
            /// Builds the frame from its JSON node. "points" must hold at least one entry, because
            /// the first point supplies the starting position.
            /// </summary>
            public void createFrame(ni.serialization.JsonSerializer frameData, RendererHolder material, SplineAnimator splineAnimator)
            {
                ni.serialization.JsonSerializer.Array points = frameData.getArray("points");

                myKeyPoints = new KeyPoint[points.size()];

                for (int i = 0; i < points.size(); i++)
                {
                    ni.serialization.JsonSerializer point = points.getItem(i);

                    KeyPoint keyPoint = new KeyPoint();
                    keyPoint.time = point.getFloat("t", 0f);
                    keyPoint.x = point.getFloat("x", 0f);
                    keyPoint.y = point.getFloat("y", 0f);
                    keyPoint.angle = point.getFloat("r", 0f);
                    // Alpha and both scales default to 1 when absent; time, position and angle
                    // default to 0.
                    keyPoint.alpha = point.getFloat("a", 1f);
                    keyPoint.scaleX = point.getFloat("sX", 1f);
                    keyPoint.scaleY = point.getFloat("sY", 1f);

                    keyPoint.myTransform = transform;
                    myKeyPoints[i] = keyPoint;
                }

                float x = myKeyPoints[0].x;
                float y = myKeyPoints[0].y;

                int framesCount = 1;

                // One quad needs 4 vertices and 2 triangles of 3 indices, so tc is 6 and vc is 4.
                int tc = framesCount * 2 * 3;
                int vc = framesCount * 4;

                Vector3[] vertices = new Vector3[vc];
                Vector3[] normals = new Vector3[vc];
                Vector2[] uvs = new Vector2[vc];
                int[] triangles = new int[tc];

                // The two triangles (0,1,2) and (0,2,3) split the quad along the diagonal from
                // corner 0 to corner 2.
                triangles[0] = 0;
                triangles[1] = 1;
                triangles[2] = 2;
                triangles[3] = 0;
                triangles[4] = 2;
                triangles[5] = 3;

                myMesh = MeshUtils.getMesh();
                myMesh.name = "SplineFrame: " + splineAnimator.getName().String;
                myMesh.Clear();
                myMesh.vertices = vertices;
                myMesh.triangles = triangles;
                myMesh.normals = normals;
                myMesh.uv = uvs;

                addComponent<MeshFilter>().mesh = myMesh;

                rendererHolder = new RendererHolder(addComponent<MeshRenderer>(), TransformDataComponent, () => { return true; });
                // The frame's renderer copies the animator's material state, so the animator's
                // material has to be allocated before frames are created.
                rendererHolder._sys_copyFrom(material);

                myFrame = new Frame();

                myFrame.myPivot = new Vector2(
                    frameData.getFloat("px", 0f),
                    frameData.getFloat("py", 0f)
                );

                myFrame.mySize = new Vector2(
                    frameData.getFloat("w", 0f),
                    frameData.getFloat("h", 0f)
                );

                myFrame.myUV = new Vector2(
                    frameData.getFloat("u", 0f),
                    frameData.getFloat("v", 0f)
                );

                myFrame.myUVSize = new Vector2(
                    frameData.getFloat("cu", 0f),
                    frameData.getFloat("cv", 0f)
                );

                // Fills the frame's vertices and UVs, which then replace the zeroed placeholder
                // arrays set on the mesh above; Frame must already hold 4 entries in each array.
                _prepareFrameData(myFrame);

                myMesh.vertices = myFrame.vertices;
                myMesh.uv = myFrame.uv;

                // Higher "order" values sit slightly lower in world Z: with the parent at z 5 and
                // order 3, z is 4.9997.
                float z = splineAnimator._sys_transform.position.z - 0.0001f * frameData.getFloat("order", 0f);
                _sys_transform.localPosition = new Vector3(x, y, 0f);

                // The local position is written first with z 0, then setZPosition overrides Z, so
                // the X/Y from the first key point survive.
                ComponentUtils.setZPosition(_sys_transform, z);
                TransformDataComponent.SetPosition(_sys_transform.localPosition);
            }

            /// <summary>
            /// Builds the quad with the pivot at the origin: pivot (10,20) and size (40,30) give
            /// corners (-10,-20), (-10,10), (30,10) and (30,-20), in the same order as the UV
            /// rectangle corners.
            /// </summary>
            private void _prepareFrameData(Frame frame)
            {
                float x = -frame.myPivot.x;
                float y = -frame.myPivot.y;
                float w = frame.mySize.x;
                float h = frame.mySize.y;

                frame.vertices[0] = new Vector3(x, y, 0f);
                frame.vertices[1] = new Vector3(x, y + h, 0f);
                frame.vertices[2] = new Vector3(x + w, y + h, 0f);
                frame.vertices[3] = new Vector3(x + w, y, 0f);

                frame.uv[0] = new Vector2(frame.myUV.x, frame.myUV.y);
                frame.uv[1] = new Vector2(frame.myUV.x, frame.myUV.y + frame.myUVSize.y);
                frame.uv[2] = new Vector2(frame.myUV.x + frame.myUVSize.x, frame.myUV.y + frame.myUVSize.y);
                frame.uv[3] = new Vector2(frame.myUV.x + frame.myUVSize.x, frame.myUV.y);
            }

            public Mesh getMesh()
            {
                return myMesh;
            }

            public Bounds recalculateBounds()
            {
                myMesh.RecalculateBounds();
                return myMesh.bounds;
            }

            /// <summary>
            /// Finds the first key point after index 0 whose time exceeds splineTime and
            /// interpolates from the one before it. With times 0, 0.5 and 1 at phase 0.75, it
            /// blends points 1 and 2 at 0.5. Past the last time the last segment is used and Lerp
            /// clamps at its end. With a single key point both ends are the same point, so no
            /// channel is written.
            /// </summary>
            public void update(float splineTime, Vector4 currentHSBA)
            {
                int f = myKeyPoints.Length - 1;
                KeyPoint keyPoint0, keyPoint1;

                for (int i = 1; i < myKeyPoints.Length; i++)
                {
                    if (myKeyPoints[i].time > splineTime)
                    {
                        f = i;
                        break;
                    }
                }

                keyPoint0 = myKeyPoints[Mathf.Max(f - 1, 0)];
                keyPoint1 = myKeyPoints[f];
                float pertime = (splineTime - keyPoint0.time) / (keyPoint1.time - keyPoint0.time);

                bool hasPositionUpdate = false;
                float positionX = keyPoint0.x;
                // A channel is written only when its two key points differ. If only one axis
                // changes, the other axis still takes keyPoint0's value because position is
                // written as a pair.
                if (keyPoint0.x != keyPoint1.x)
                {
                    positionX = Mathf.Lerp(keyPoint0.x, keyPoint1.x, pertime);
                    hasPositionUpdate = true;
                }

                bool hasPositionYUpdate = false;
                float positionY = keyPoint0.y;
                if (keyPoint0.y != keyPoint1.y)
                {
                    positionY = Mathf.Lerp(keyPoint0.y, keyPoint1.y, pertime);
                    hasPositionYUpdate = true;
                }

                if (hasPositionUpdate || hasPositionYUpdate)
                {
                    transform.localPosition = new Vector3(positionX, positionY, transform.localPosition.z);
                }

                if (keyPoint0.alpha != keyPoint1.alpha)
                {
                    float alpha = Mathf.Lerp(keyPoint0.alpha, keyPoint1.alpha, pertime);
                    var hsba = rendererHolder.getHSBA();

                    // The interpolated alpha is multiplied by the animator's current alpha. This
                    // happens only when the frame's alpha is animating, so otherwise the
                    // animator's alpha is not reapplied here.
                    hsba.w = alpha * currentHSBA.w;
                    rendererHolder.setHSBA(hsba);

                    rendererHolder.updateShader();
                }

                bool hasScaleUpdate = false;
                float scaleX = keyPoint0.scaleX;
                if (keyPoint0.scaleX != keyPoint1.scaleX)
                {
                    scaleX = Mathf.Lerp(keyPoint0.scaleX, keyPoint1.scaleX, pertime);
                    hasScaleUpdate = true;
                }

                bool hasScaleYUpdate = false;
                float scaleY = keyPoint0.scaleY;
                if (keyPoint0.scaleY != keyPoint1.scaleY)
                {
                    scaleY = Mathf.Lerp(keyPoint0.scaleY, keyPoint1.scaleY, pertime);
                    hasScaleYUpdate = true;
                }

                if (hasScaleUpdate || hasScaleYUpdate)
                {
                    transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
                }

                if (keyPoint0.angle != keyPoint1.angle)
                {
                    float angleZ = Mathf.Lerp(keyPoint0.angle, keyPoint1.angle, pertime);
                    Vector3 lea = transform.localEulerAngles;
                    transform.localEulerAngles = new Vector3(lea.x, lea.y, angleZ);
                }
            }
        }

        /// <summary>
        /// Registers on the entity's SplineAnimatorComponent, binds the AnimationComponent, and
        /// installs the SplineRendererHolder, which unSerialize needs already in place.
        /// </summary>
        protected override void onBaseObjectConstructed(ForwardingEntity thisEntity)
        {
            thisEntity.GetComponent<SplineAnimatorComponent>(GameContext.entityEngine.getComponentKey<SplineAnimatorComponent>()).splineAnimator = this;

            myDeltaTimeUpdaterComponent = thisEntity.GetComponent<AnimationComponent>(GameContext.entityEngine.getComponentKey<AnimationComponent>());
            myDeltaTimeUpdaterComponent.Bind(this, true);

            rendererHolder = new SplineRendererHolder(ComponentUtils.getOrCreateComponent<MeshRenderer>(this), this);
            thisEntity.GetComponent<RendererComponent>(RendererComponent.index).rendererHolder = rendererHolder;
        }

        /// <summary>
        /// Only frame renderers are toggled, each on isEnabled() and Visible together; the
        /// animator's own renderer is left alone.
        /// </summary>
        protected override void _sys_setEnabled()
        {
            int size = myFrames.size();

            for (int i = 0; i < size; i++)
            {
                myFrames.get(i).rendererHolder.Enabled = isEnabled() && Visible;
            }
        }

        public override ni.utils.str.Str getAnimatorType()
        {
            return ni.game.logic.SystemStrings.str_splineAnimator;
        }

        public override void unSerialize(ni.serialization.JsonSerializer serializer)
        {
            setName(serializer.getStr("name"));
            myTotalTime = serializer.getFloat("t", 0f);

            // This pooled mesh receives the combined frame geometry and backs the collider; it is
            // returned in onDestroyEvent.
            myMesh = MeshUtils.getMesh();
            myMesh.name = myName.String;
            name = "SA: " + myName;

            ni.utils.str.Str atlasName = serializer.getStr("atlas");
            ResourceHandle<Texture> resource = GameContext.resourceManager.GetResource<Texture>(atlasName);

            // Material setup happens before processFrames because each frame copies this material
            // when it is created.
            rendererHolder.allocMaterial("splineAnimator", MaterialUtils.shaderHSBA);
            rendererHolder.setTexture(resource.GetObject());

            processFrames(this, serializer);
            // Through SplineRendererHolder this pushes texture and colour settings to every frame
            // and turns the animator's own renderer off.
            rendererHolder.updateShader();
        }

        /// <summary>
        /// Recombines all frame meshes on every call. Only the first call creates the collider,
        /// with cooking options off, and gives it and a new MeshFilter the combined mesh.
        /// </summary>
        public override Collider getCollider()
        {
            calculateFrameAABB();

            if (myCollider == null)
            {
                myCollider = ComponentUtils.getOrCreateComponent<MeshCollider>(this);
                ((MeshCollider)myCollider).cookingOptions = MeshColliderCookingOptions.None;

                addComponent<MeshFilter>().mesh = myMesh;
                ((MeshCollider)myCollider).sharedMesh = myMesh;
            }

            return myCollider;
        }

        public override bool testAlphaForHit(RaycastHit hit)
        {
            int size = myFrames.size();

            for (int i = 0; i < size; i++)
            {
                if (myFrames.get(i).rendererHolder.testAlphaForHit(hit))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clearing and then reassigning sharedMesh makes the collider pick up the geometry just
        /// recombined by getCollider. Composite objects skip this step.
        /// </summary>
        public override void updateCollider()
        {
            if (getCollider() != null && !isComposite())
            {
                ((MeshCollider)myCollider).sharedMesh = null;
                ((MeshCollider)myCollider).sharedMesh = myMesh;
            }
        }

        /// <summary>
        /// Each image may carry its own "images" array, whose frames become children of that frame.
        /// A frame is added to myFrames only after its children, so children come before their
        /// parent in the list.
        /// </summary>
        private void processFrames(ni.game.based.BaseObject parent, ni.serialization.JsonSerializer serializer)
        {
            ni.serialization.JsonSerializer.Array images = serializer.getArray("images");

            if (images == null)
            {
                return;
            }

            for (int i = 0; i < images.size(); i++)
            {
                ni.serialization.JsonSerializer data = images.getItem(i);

                SplineFrame keyframe = createObject<SplineFrame>(null, true);
                parent.addChild(keyframe, new Vector3(), false);

                keyframe.createFrame(data, rendererHolder, this);

                processFrames(keyframe, data);

                myFrames.add(myFrames.size(), keyframe);
            }
        }

        private readonly ActionList<SplineFrame> myFrames = new ActionList<SplineFrame>(8);

        /// <summary>
        /// Temporarily moves the animator to the world origin so the frames' localToWorldMatrix
        /// values combine relative to it, then restores the position. The returned bounds union
        /// each frame's mesh-space bounds with a zero box at the origin, so the origin is always
        /// included.
        /// </summary>
        public override Bounds calculateFrameAABB()
        {
            Vector3 p = _sys_transform.position;
            _sys_transform.position = Vector3.zero;

            CombineInstance[] infos = new CombineInstance[myFrames.size()];
            Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);

            for (int i = 0; i < myFrames.size(); i++)
            {
                bounds.Encapsulate(myFrames.get(i).recalculateBounds());

                infos[i].mesh = myFrames.get(i).getMesh();
                infos[i].transform = myFrames.get(i).transform.localToWorldMatrix;
            }

            myMesh.Clear();
            myMesh.CombineMeshes(infos, true, true);

            _sys_transform.position = p;
            return bounds;
        }

        private float myTotalTime;
        private float myCurrentTime;
        private Mesh myMesh;

        /// <summary>
        /// Called through SplineRendererHolder.updateShader. It gives each frame an HSBA material
        /// carrying the animator's texture, HSBA and RGBT values.
        /// </summary>
        public void updateShader()
        {
            int size = myFrames.size();

            for (int i = 0; i < size; i++)
            {
                myFrames.get(i).rendererHolder.allocMaterial("test", MaterialUtils.shaderHSBA);
                myFrames.get(i).rendererHolder.setTexture(rendererHolder.getTexture());
                myFrames.get(i).rendererHolder.setHSBA(rendererHolder.getHSBA());
                myFrames.get(i).rendererHolder.setRGBT(rendererHolder.getRGBT());
                myFrames.get(i).rendererHolder.updateShader();
            }
        }

        public override void update(float deltaTime, float gameplayDeltaTime)
        {
            if (!DeltaTimeUpdaterComponent.CanPlay())
            {
                return;
            }

            if (DeltaTimeUpdaterComponent.GetGameplayTime())
            {
                myCurrentTime += gameplayDeltaTime;
            }
            else
            {
                myCurrentTime += deltaTime;
            }

            int size = myFrames.size();
            for (int i = 0; i < size; i++)
            {
                // The phase wraps with the total time: with total 2 and 5 seconds elapsed, 5 % 2
                // is 1, giving 0.5.
                myFrames.get(i).update((myCurrentTime % myTotalTime) / myTotalTime, rendererHolder.getHSBA());
            }
        }

        protected override void onDestroyEvent()
        {
            // Returns the combined collider mesh to the pool before the base teardown runs.
            MeshUtils.freeMesh(myMesh);

            base.onDestroyEvent();
        }

        private AnimationComponent myDeltaTimeUpdaterComponent;
    }
}
