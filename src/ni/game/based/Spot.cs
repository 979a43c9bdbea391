/*
 * Spots are circular markers on the gridground layer. The look of a spot is picked by giving every
 * mesh vertex the same UV into a shared spot texture. SpotManager keeps a static list of SpotNode
 * data, and an entity with a Spot is built for a node only on request. buildGraph links nodes
 * whose radii overlap, except point–teleport pairs. The nearest-spot helpers set frame 3 on the
 * closest spot. In editor mode spots are visible, get colliders and forward hover events, and a
 * click fires myClickDelegate only when press and release both land on the spot.
 */
using UnityEngine;
using ni.utils;
using ni.utils.mesh;
using ni.utils.material;
using ni.animation;
using ni.algo.graph;
using ni.events;
using ni.game.spots;
using ni.utils.debug;
using Tweening;
using App;
using Audio;
using Collections;
using Editor;
using EditorEvents;

namespace ni.game.based {
	using ni.game.logic;
	using ni.utils.str;

	public class Spot : BaseObject {
		private Mesh myMesh;
		private static readonly Str str_Textures_temp_spots = Str.create("Textures/utils/spots");
		private static readonly Str str_Textures_temp_white = Str.create("Textures/utils/WhitePixel");

        private const int TYPES_COUNT = 5;
        /// <summary>
        /// One UV per spot type; setFrame copies the entry for the chosen index to every vertex.
        /// </summary>
        private Vector2[] uvPoints;

        public int myType;

        public ActionCallback myClickDelegate;
        public SpotNode mySpotData;

        private bool isCustomColor;
		private bool myWasDown = false;

        protected override void onCreated() {
    
            // Entry i is (0.25 × i + 0.02, 0.5), so type 2 gets (0.52, 0.5). Because every vertex
            // shares it, the whole circle samples a single texture point.
            float step = 0.25f;
            uvPoints = new Vector2[TYPES_COUNT];
            for (int i = 0; i < uvPoints.Length; i++) {
                float x = step * i;
                uvPoints[i] = new Vector2(x + 0.02f, 0.5f);
            }

            var texture = GameContext.resourceManager.GetResource<Texture>(str_Textures_temp_spots);

            // Only the renderer is made here; the mesh and MeshFilter come from setup, which must
            // run before setFrame or setType.
            rendererHolder = new RendererHolder(addComponent<MeshRenderer>(), TransformDataComponent, () => true);
			rendererHolder.allocMaterial("spot", MaterialUtils.shaderComplexTint);
			rendererHolder.setTexture(texture.GetObject());
			rendererHolder.setColor(new Color(1, 1, 1, 0.25f));
			rendererHolder.updateShader();
            rendererHolder.useAlphaWithCollider = true;
        }

        public void setup(float radius, bool createAndRegisterCollider = true) {
            // Builds a 12-segment circle; the collider added later uses this spot's mesh.
            myMesh = MeshUtils.createCircleMesh(12, radius);
            MeshFilter meshFilter = addComponent<MeshFilter>();
            meshFilter.mesh = myMesh;

            if (createAndRegisterCollider)
                addCollider();
        }

        public void addCollider() {
            // An existing collider is reused; registration for updates and hover happens on every
            // call.
            if (myCollider == null) {
                myCollider = addComponent<MeshCollider>();
            }

            registerForUpdates();
            registerHoverCollider(myCollider);
        }

        public void setCustomColor(string colorCode) {
            if (!isCustomColor) {
                // On the first call the UVs are reset to frame 0 and the texture becomes a white
                // pixel, so the tint alone sets the colour. Later calls change only the colour.
                setFrame(0);
                var texture = GameContext.resourceManager.GetResource<Texture>(str_Textures_temp_white);
                rendererHolder.setTexture(texture.GetObject());
                isCustomColor = true;
            }

            Color color = StringUtils.fromHex(colorCode);
            rendererHolder.setColor(color);
            rendererHolder.updateShader();
        }

        public int getType() {
            return myType;
        }

        public void setType(int index) {
            myType = index;
            setFrame(index);
        }

        public void setFrame(int index) {
            // index must lie within 0..TYPES_COUNT-1, because it indexes uvPoints.
            int size = (int) myMesh.vertices.Length;

            Vector2[] uvs = new Vector2[size];

            for (int i = 0; i < size; i++) {
                uvs[i] = uvPoints[index];
            }

            myMesh.uv = uvs;
        }

        protected override void onDrag(Vector3 delta, Vector3 mouse) {
            // Once DDHelper reports a drag, the earlier press is forgotten so the release is not
            // treated as a click.
            if (DDHelper.drag(transform.position, delta, mouse)) myWasDown = false; //DND started, forget down
        }

        protected override void onMouseDown(bool isRButton = false) {
            if (isRButton)
                return;
		
            // A press counts only when this spot's hover collider is the top collision, so spots
            // hidden under other objects ignore it.
            if (GameContext.windowManager.getTopCollision().collider != getHoverCollider())
                return;

            myWasDown = true;
        }

        protected override void onMouseUp(bool isRButton = false) {
            if (isRButton)
                return;

            bool res = myWasDown;
            // The flag is cleared before the collision check, so a press never carries over to a
            // later release.
            myWasDown = false;
            if (GameContext.windowManager.getTopCollision().collider != getHoverCollider())
                return;

            if (res && myClickDelegate != null)
                myClickDelegate();
        }

        protected override void onDestroyEvent() {
            // The mesh built in setup is freed before base teardown.
            MeshUtils.freeMesh(myMesh);
            base.onDestroyEvent();
        }
    }

    public static class SpotManager {
        public static ScheduledJob myShowNearestSpotForSelectedEntityJob;

        public static IGenericIndexed<SpotNode> getSpots() {
            return mySpots;
        }

        /// <summary>
        /// Linear scan that returns -1 for an empty list; the strict comparison keeps the lower
        /// index on ties. In editor mode it also resets each spot's frame to its type, clearing an
        /// earlier highlight.
        /// </summary>
        public static int findNearestSpotIndex(Vector3 position) {
            int placedSpotIndex = -1;

            var regular = getSpots();

            if (regular.size() > 0) {
                float lastSqrMagnitude = float.MaxValue;

                for (int i = 0; i < regular.size(); i++) {
                    if (GameContext.isEditorMode() && regular.get(i).myEntity != null) {
                        var spotComponent = regular.get(i).myEntity.GetComponent<SpotComponent>(SpotComponent.index);
                        spotComponent.mySpot.setFrame(spotComponent.mySpot.getType());
                    }

                    // Spots with an entity use the entity's current position and the rest use the
                    // stored node position; the cast to Vector2 drops z.
                    Vector2 spotPosition = regular.get(i).myEntity != null ? (Vector2) regular.get(i).myEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition3D() : (Vector2) regular.get(i).Position;
                    float sqrMagnitude = (((Vector2) position) - spotPosition).sqrMagnitude;

                    if (sqrMagnitude < lastSqrMagnitude) {
                        lastSqrMagnitude = sqrMagnitude;
                        placedSpotIndex = i;
                    }
                }
            }

            return placedSpotIndex;
        }

        public static void showNearestSpot(Vector3 position) {
            int placedSpotIndex = findNearestSpotIndex(position);
            if (placedSpotIndex != -1 && getSpots().get(placedSpotIndex).myEntity != null) {
                var spotComponent = getSpots().get(placedSpotIndex).myEntity.GetComponent<SpotComponent>(SpotComponent.index);
                // Frame 3 gives the nearest spot the UV at uvPoints[3]; spots without an entity
                // cannot be marked.
                spotComponent.mySpot.setFrame(3);
            }
        }

        public static void removeSpot(Entity entity) {
            SpotComponent spotComponent = entity.GetComponent<SpotComponent>(SpotComponent.index);
            // Removes only the node data; the entity and its Spot are left as they are.
            if (spotComponent != null)
                mySpots.remove(spotComponent.mySpot.mySpotData);
        }

        public static void createSpot(int type, float x, float y, int layer, float radius = 0.24f) {
            // Data-only node; it gets an entity later through showSpots.
            SpotNode spot = new SpotNode(type, x, y, layer);
            mySpots.add(spot);
        }

        public static ForwardingEntity createEntityForSpot(int type, float x, float y, int layer, float radius = 0.24f) {
            // The entity is built first so the node can hold it.
            ForwardingEntity entity = _sys_createEntityForSpot(type, x, y, layer, radius);

            SpotNode spot = new SpotNode(type, x, y, layer, entity);
            mySpots.add(spot);

            return entity;
        }

		private static readonly Str str_Spot = Str.create("Spot");
		public static ForwardingEntity _sys_createEntityForSpot(int type, float x, float y, int layer, float radius = 0.24f) {
            var spot = BaseObject.createObject<Spot>();
            LevelObject.getLevelObject().GridgroundLayer.addChild(spot);
            bool isEditorMode = GameContext.isEditorMode();
            // Renderer, collider and transform auto-update are on only in editor mode, so in play
            // mode the spot is invisible and cannot be clicked.
            spot.rendererHolder.Enabled = isEditorMode;
            var entity = EntityUtils.createEntityWithCommonComponents(spot.getEntity());

            var spotComponent = entity.GetComponent<SpotComponent>(GameContext.entityEngine.getComponentKey<SpotComponent>());
            spotComponent.mySpot = spot;
            // setup must come before setType, because setFrame writes UVs into the mesh that setup
            // creates.
            spotComponent.mySpot.setup(radius, GameContext.isEditorMode());
            spotComponent.mySpot.setType(type);

            var nameComponent = entity.GetComponent<NameComponent>(NameComponent.index);
            nameComponent.GameObjectType(str_Spot);

            var dotComponent = entity.GetComponent<DotComponent>(GameContext.entityEngine.getComponentKey<DotComponent>());
            dotComponent.Reset();
            dotComponent.AddGlobalDotsByOwner(nameComponent.GameObjectType());

            var positionComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            positionComponent.SetBaseObject(spotComponent.mySpot);
            positionComponent.AutoUpdate = isEditorMode;
            positionComponent.x = x;
            positionComponent.y = y;
            entity.GetComponent<ObjectTransform>(ObjectTransform.index).SetLayer(layer);

            // The transform is set to (x, y, 0.001).
            spotComponent.mySpot.transform.position = new Vector3(x, y, 0.001f);

            if (GameContext.isEditorMode()) {
                spotComponent.mySpot.addOnHoverEnterDelegate(delegate () {GameContext.eventRouter.fireEvent(new EntityHoverEnterEvent(entity)); });
                spotComponent.mySpot.addOnHoverLeaveDelegate(delegate () {GameContext.eventRouter.fireEvent(new EntityHoverLeaveEvent(entity)); });
            }

            return entity;
        }

        public static void clear() {
            mySpots.clear();
        }

        public static void buildGraph(Graph<SpotNode> graph) {
            // Blockers are cleared before linking.
            SpotNode.clearBlockers();

            for (int i = 0; i < mySpots.size(); i++) {
                var spotNode = mySpots.get(i);
                var node = graph.addNode(spotNode);
                SpotNode node1 = node.getValue();
                Vector2 pos1 = (Vector2) node1.Position;
                int type1 = node1.myType;
                float radius1 = node1.myRadius;
                // j < i visits each pair once. graph.getNode(j) must be the node added for
                // mySpots[j], so the graph has to start empty.
                for (int j = 0; j < i; j++) {
                    var otherNode = graph.getNode(j);
                    SpotNode node2 = otherNode.getValue();
                    int type2 = node2.myType;
                    if (type1 == (int) SpotType.POINT_SPOT && type2 == (int) SpotType.TELEPORT_SPOT)
                        continue;
                    if (type1 == (int) SpotType.TELEPORT_SPOT && type2 == (int) SpotType.POINT_SPOT)
                        continue;

                    Vector2 pos2 = (Vector2) node2.Position;

                    float dist = (pos1 - pos2).magnitude;

                    // Two spots of radius 0.24 are linked at distance 0.4 (0.48 > 0.4) but not at
                    // 0.5.
                    if (radius1 + node2.myRadius > dist) {
                        node.linkBiDirection(otherNode);
                    }
                }
            }
        }

        public static bool isSpotsVisible() {
            // Always true in editor mode; in play mode it follows the debug flag, which defaults
            // to true.
            return GameContext.isEditorMode() || DebugConfig.getBool("ShowSpotsInPlayMode", true);
        }

        public static void unblockAllSpots() {
            var spotNodes = getSpots();
            
            for (int i = 0; i < spotNodes.size(); i++) {
                SpotNode spotNode = spotNodes.get(i);
                spotNode.removeBlockers();
            }
        }

        public static void setOwnTypeToSpots() {
            IGenericIndexed<SpotNode> spots = getSpots();
            
            if (spots != null) {
	            for (int i = 0; i < spots.size(); i++) {
		            if (spots.get(i).myEntity != null) {
			            SpotComponent component = spots.get(i).myEntity.GetComponent<SpotComponent>(SpotComponent.index);
			            component.mySpot.setFrame(component.mySpot.getType());
		            }
	            }
            } else {
	            Debug.LogError("No spots to set type");
            }
        }

        public static void showNearestSpotForSelectedEntity() {
            if (myShowNearestSpotForSelectedEntityJob != null) {
                // The pending job is cancelled, so repeated calls leave one scheduled lookup.
                GameContext.jobProcessor.Cancel(myShowNearestSpotForSelectedEntityJob);
            }

            myShowNearestSpotForSelectedEntityJob = GameContext.jobProcessor.Schedule(0, delegate () {
                if (SelectionManager.GetSelectedCount() == 1) {
                    Entity entity = SelectionManager.GetSingleSelected();
                    // A selected spot does not highlight a spot.
                    if (entity.GetComponent<SpotComponent>(SpotComponent.index) != null) {
                        return;
                    }

                    // The blocker dot's position is used when the entity has one, otherwise the
                    // default dot's position.
                    if (DotComponent.FindDotOnEntity(entity, SystemStrings.str_blocker) != null) {
                        showNearestSpot(DotComponent.GetDotPosition(entity, SystemStrings.str_blocker));
                    } else {
                        showNearestSpot(DotComponent.GetDotPosition(entity, null));
                    }
                }
            }, "ShowNearestSpotForSelectedEntityJob");
        }
		
		public static SpotNode findNearestSpot(Vector3 position) {
			IGenericIndexed<SpotNode> regular = getSpots();
            int placedSpotIndex = -1;
            if (regular.size() > 0) {
                float lastSqrMagnitude = float.MaxValue;
                // Unlike findNearestSpotIndex, this scans backwards, so ties go to the higher
                // index. It uses the stored node position and changes no frames.
                for (int i = regular.size() - 1; i >= 0; i--) {
					SpotNode node = regular.get(i);
					float sqrMagnitude = (((Vector2) position) - ((Vector2) node.Position)).sqrMagnitude;

                    if (sqrMagnitude < lastSqrMagnitude) {
                        lastSqrMagnitude = sqrMagnitude;
                        placedSpotIndex = i;
                    }
                }
            }
            if (placedSpotIndex == -1)
                return null;

			return regular.get(placedSpotIndex);
        }

        public static void showSpots(bool isVisible) {
            // The visibility flag is stored through DebugConfig first, then nodes without an
            // entity get one and the others have their renderer and transform auto-update toggled.
            DebugConfig.setBool("ShowSpotsInPlayMode", isVisible, true);
            
			IGenericIndexed<SpotNode> spots = getSpots();
			for (int i = 0; i < spots.size(); i++) {
				if (spots.get(i).myEntity == null) {
					spots.get(i).createEntity(isVisible);
				}
				else {
					SpotComponent spotComponent = spots.get(i).myEntity.GetComponent<SpotComponent>(SpotComponent.index);
					spotComponent.mySpot.rendererHolder.Enabled = isVisible;
					spotComponent.mySpot.TransformDataComponent.AutoUpdate = isVisible;
				}
			}
		}

        /// <summary>
        /// Shared by all SpotManager methods; clear empties it, and the 8 sets only the starting
        /// capacity.
        /// </summary>
        private static ActionList<SpotNode> mySpots = new ActionList<SpotNode>(8);
    }
}
