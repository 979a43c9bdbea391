/*
 * Base for level screens. It saves and restores a property variable list and a gridground layer as
 * JSON, loads the scenario scripts for its window during unserialization, and scrolls one chosen
 * layer when the pointer nears the screen edges. loadFromFile and loadFromDirectFile record the
 * path and then call unSerialize, which reaches _unSerializeImpl; that reads the name, appends
 * scripts found through getWindowName, restores properties and the gridground, and can call
 * onCreated. Scrolling stays inactive until setLayerScrollable supplies a layer and positive area
 * sizes. Screen-size events recompute the limits and reapply the last position, and every real
 * move fires LayerScrolledEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.camera;
using ni.events;
using ni.game.briefings;
using ni.game.based;
using ni.manuscript;
using ni.serialization;
using ni.utils.calc;
using ni.utils.debug;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using App;
using Collections;
using EditorEvents2;

namespace ni.game.based {
	public abstract class SceneBaseObject : BaseObject, ILevelObject {
		private DisplayObject myGridgroundLayer = null;

		/// <summary>
		/// Created lazily by the property accessors; while null, serialize writes no "properties"
		/// block.
		/// </summary>
		private VariablesList myPropertyValues = null;
		private readonly Dictionary<string, Dialog> myDialogs = new Dictionary<string, Dialog>();
		private KeyValueMap<Str, Comics> myComics = new KeyValueMap<Str, Comics>();
		protected readonly List<Manuscript> myScripts = new List<Manuscript>();

		private Str myPath;

		protected SceneBaseObject() {
			DispatchChildren = true;
		}

		protected override void onCreated() {
			base.onCreated();
			// Registering for updates makes onUpdateEvent, and through it updateScroll, run each
			// frame.
			registerForUpdates();
			listenEvents<GameEventOne>(onChangeScreenSize);
		}

		public DisplayObject GridgroundLayer {
			get {
				return myGridgroundLayer;
			}
			set {
				myGridgroundLayer = value;
			}
		}
		
		public void addScript(Manuscript script) {
			myScripts.Add(script);
		}

		public void save(string path) {
			JsonSerializer jsonSerializer = new JsonSerializer();
			// The whole object is serialized into a fresh serializer and written to the path in
			// one write.
			serialize(jsonSerializer);
			TextFile textFile = new TextFile(path);
			textFile.WriteAll(jsonSerializer.serialize());
		}

		public virtual void load(string path) {
			loadFromFile(Str.create(path));
		}

		public void loadFromFile(Str path) {
			myPath = path;
			JsonSerializer jsonSerializer = JsonSerializer.createFromTextFile(path);
			unSerialize(jsonSerializer);
		}

		public void loadFromDirectFile(Str path) {
			myPath = path;
			// Same flow as loadFromFile, but the serializer is built by JsonSerializer.create from
			// the path string rather than read from a text file.
			JsonSerializer jsonSerializer = JsonSerializer.create(path.String, false);
			unSerialize(jsonSerializer);
		}

		public Str getPath() {
			return myPath;
		}

		//Editor
		public virtual void prepareForEditor(int xSize, int ySize) {
		}

		public override void serialize(JsonSerializer serializer) {
			if (myPropertyValues != null) {
				JsonSerializer variables = serializer.addObject("properties");
				myPropertyValues.serialize(variables);
			}

			JsonSerializer backgroundLayer = serializer.addObject("gridground");
			// The gridground block is always written, so GridgroundLayer must be set before
			// saving.
			myGridgroundLayer.serialize(backgroundLayer);
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
			myName = serializer.getStr("name");

			// Scripts are loaded before properties and the gridground, and each one is appended to
			// myScripts.
			unSerializeScenarios();

			var properties = serializer.getObject("properties");
			if (properties != null) {
				myPropertyValues = new VariablesList();
				myPropertyValues.unSerialize(properties);
			}

			// The gridground is always read from the "gridground" object, so GridgroundLayer must
			// already exist when loading.
			myGridgroundLayer.unSerialize(serializer.getObject("gridground"));

			if (callOnCreate)
				onCreated();
		}

		//Scenario
		public virtual Str getWindowName() {
			// The default returns an empty name, which makes unSerializeScenarios load nothing;
			// subclasses return their window name to get scripts.
			GameContext.getLogger(LogLevel.debug)?.warn("Method 'getWindowName' not Overrided");
			return Str.Empty;
		}

		protected void unSerializeScenarios() {
			Str windowName = getWindowName();
			if (!Str.isNullOrEmpty(windowName)) {
				var scenarios = GameContext.getApp().getGameDataModel().getLevelScenarios(windowName);

				if (scenarios != null) {
					for (int i = 0; i < scenarios.size(); ++i) {
						var serializer = scenarios.getItem(i);
						// A script is skipped only when debug mode is on, ShowComicsAndDialogs is
						// false and its name starts with "dialog_"; in any other case it is
						// loaded.
						if (!GameSettings.DebugMode() || DebugConfig.getBool("ShowComicsAndDialogs", true) || !serializer.getString("name", "").StartsWith("dialog_")) {
							Manuscript manuscript = ManuscriptEngine.loadScript(serializer);
							myScripts.Add(manuscript);
						}
					}
				}
			}
		}

		//Properties get/set
		public void setPropertyValue(Str key, System.IComparable value) {
			if (myPropertyValues == null) {
				myPropertyValues = new VariablesList();
			}
			myPropertyValues.addVariable(new Variable(key, value));
		}

		public object getPropertyValue(Str key) {
			// The getters also create an empty list, so they never work on null and a later
			// serialize writes an empty "properties" block.
			if (myPropertyValues == null) {
				myPropertyValues = new VariablesList();
			}
			return myPropertyValues.getVariableValue(key);
		}

		public List<Variable> getProperties() {
			if (myPropertyValues == null) {
				myPropertyValues = new VariablesList();
			}
			return myPropertyValues.getVariablesList();
		}

		protected virtual void onChangeScreenSize(GameEventOne evt) {
			// Offsets depend on the camera extents, so they are recomputed, and the last position
			// is reapplied so it is clamped to the new limits.
			if (isScrollInitialized()) {
				calculateAvailableOffsets();
				setScrollableLayerPosition(myScrollableLayerLastPositionX, myScrollableLayerLastPositionY);
			}
		}

		//Scroll
		private const float SCROLL_SPEED_COEFFICIENT = 3.0f;

		/// <summary>
		/// Full scrollable width and height in world units; both must be positive for scrolling to
		/// run.
		/// </summary>
		private float myScrollableAreaSizeX;
		private float myScrollableAreaSizeY;
		/// <summary>
		/// How far the layer may move from the origin in each direction, set by
		/// calculateAvailableOffsets.
		/// </summary>
		private float myScrollAvailableOffsetX;
		private float myScrollAvailableOffsetY;

		/// <summary>
		/// Half-width and half-height of the pointer zone that causes no scrolling; overwritten
		/// with 90% of the camera extents whenever offsets are recomputed.
		/// </summary>
		private float SCROLL_STILL_ZONE_X = 6.5f;
		private float SCROLL_STILL_ZONE_Y = 5.0f;

		private float myScrollableLayerLastPositionX;
		private float myScrollableLayerLastPositionY;
		private bool myIsScrollableLayerWasMoved;
		private bool myIsScrollableLayerScrollLocked;
		private BaseObject myScrollableLayer;

		override protected void onUpdateEvent() {
			base.onUpdateEvent();
			updateScroll();
		}

		private void updateScroll() {
			// Scrolling pauses while locked, before setup, or while the window manager reports
			// this window as closed to events.
			if (myIsScrollableLayerScrollLocked || !isScrollInitialized() || !GameContext.windowManager.isWindowAccessibleForEvents(this))
				return;

			Vector3 pointerCoordinates = GameContext.getCamera().ScreenToWorldPoint(Input.mousePosition);
			float pointerX = pointerCoordinates.x;
			float pointerY = pointerCoordinates.y;

			float newX = myScrollableLayer.TransformDataComponent.x;
			float newY = myScrollableLayer.TransformDataComponent.y;

			// With the pointer at x = 8, a zone of 6.5 and a frame of 0.02 s, the factor is 0.06,
			// so the layer moves 1.5 × 0.06 = 0.09 to the left. The layer moves opposite to the
			// pointer, which brings the far side into view.
			float deltaTime = Time.deltaTime * SCROLL_SPEED_COEFFICIENT;
			
			if (pointerX > SCROLL_STILL_ZONE_X) {
				float signedPointerX = pointerX - SCROLL_STILL_ZONE_X;

				float delta = signedPointerX * deltaTime;
				newX = newX - delta;
			} else if (-SCROLL_STILL_ZONE_X > pointerX) {
				float signedPointerX = -pointerX - SCROLL_STILL_ZONE_X;

				float delta = signedPointerX * deltaTime;
				newX = newX + delta;
			}

			if (pointerY > SCROLL_STILL_ZONE_Y) {
				float signedPointerY = pointerY - SCROLL_STILL_ZONE_Y;

				float delta = signedPointerY * deltaTime;
				newY = newY - delta;
			} else if (-SCROLL_STILL_ZONE_Y > pointerY) {
				float signedPointerY = -pointerY - SCROLL_STILL_ZONE_Y;

				float delta = signedPointerY * deltaTime;
				newY = newY + delta;
			}

			// When neither axis changed, for example with the pointer inside the still zone, the
			// moved flag is cleared.
			if (newX != myScrollableLayerLastPositionX || newY != myScrollableLayerLastPositionY)
				setScrollableLayerPosition(newX, newY);
			else myIsScrollableLayerWasMoved = false;

		}

		public void setLayerScrollable(BaseObject scrollableLayer, float scrollableAreaSizeX, float scrollableAreaSizeY) {
			myScrollableLayer = scrollableLayer;
			// AutoUpdate is switched on for the layer's transform component before any scroll
			// position is set.
			myScrollableLayer.TransformDataComponent.AutoUpdate = true;

			myScrollableAreaSizeX = scrollableAreaSizeX;
			myScrollableAreaSizeY = scrollableAreaSizeY;

			calculateAvailableOffsets();
		}

		private void calculateAvailableOffsets() {
			float maxX = CameraUtils.getMaxX();
			float maxY = CameraUtils.getMaxY();

			// With an area 30 wide and a camera maxX of 10, the offset is 15 − 10 = 5. An area
			// narrower than the view clamps to 0, so that axis never scrolls.
			myScrollAvailableOffsetX = Mathf.Clamp(myScrollableAreaSizeX / 2 - maxX, 0, myScrollableAreaSizeX / 2);
			myScrollAvailableOffsetY = Mathf.Clamp(myScrollableAreaSizeY / 2 - maxY, 0, myScrollableAreaSizeY / 2);

			// A camera maxX of 10 gives a still zone of 9, so scrolling begins only in the outer
			// tenth of the view.
			SCROLL_STILL_ZONE_X = maxX * 0.9f;
			SCROLL_STILL_ZONE_Y = maxY * 0.9f;
		}

		protected void setScrollLocked(bool isLocked) {
			myIsScrollableLayerScrollLocked = isLocked;
		}

		public bool isScrollableLayerWasMoved() {
			return myIsScrollableLayerWasMoved;
		}

		public void setScrollableLayerPosition(float newX, float newY) {
			// Clamping here covers both per-frame scrolling and external callers, so the layer
			// never leaves ±available offset.
			newX = Mathf.Clamp(newX, -myScrollAvailableOffsetX, myScrollAvailableOffsetX);
			newY = Mathf.Clamp(newY, -myScrollAvailableOffsetY, myScrollAvailableOffsetY);

			// Only a change that NIMathUtils.equal does not treat as equal moves the layer,
			// updates the last position and fires the event.
			if (!NIMathUtils.equal(newX, myScrollableLayerLastPositionX) || !NIMathUtils.equal(newY, myScrollableLayerLastPositionY)) {
				myIsScrollableLayerWasMoved = true;

				myScrollableLayerLastPositionX = newX;
				myScrollableLayerLastPositionY = newY;
				myScrollableLayer.TransformDataComponent.SetPosition(newX, newY);

				GameContext.eventRouter.fireEvent(new LayerScrolledEvent(myScrollableLayer));
			}
		}

		private bool isScrollInitialized() {
			// Both sizes stay 0 until setLayerScrollable runs, which keeps scrolling and resize
			// handling off.
			return myScrollableAreaSizeX > 0 && myScrollableAreaSizeY > 0;
		}
	}

	public class LayerScrolledEvent : AbstractEvent {
		public BaseObject scrollableLayer;

		public LayerScrolledEvent(BaseObject scrollableLayer) {
			this.scrollableLayer = scrollableLayer;
		}
	}
}
