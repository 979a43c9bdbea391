/*
 * Editor component that holds an object's position, scale, rotations, layer, decor flag and sort
 * index, and pushes them onto the Unity transform of its BaseObject. Setters only store values and
 * raise dirty flags; ApplyTransform later computes depth from layer, y and sort index, writes
 * position every call, and writes rotation and scale only when flagged. Serialization stores scale
 * and angles relative to per-name defaults held in a static registry. The registry is filled by
 * LoadTransformRegistry, grows through GetOrCreateTransformData, and is written back by
 * SaveTransformRegistry.
 */
using System.Collections.Generic;
using App;
using Tweening;
using EditorEvents;
using ni.game.based;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace Editor
{
	public class ObjectTransform : ComponentKey
	{
		public static readonly int index = ComponentMetaRegistry.Register(typeof(ObjectTransform)).GetIndex();
		public static readonly LayerComparer myDecorComparator = new LayerComparer();

		/// <summary>
		/// Depth gap between two adjacent layers; for example, if LayersNumber returned 10, layers
		/// would sit 10 units apart in z.
		/// </summary>
		public static readonly float LAYERS_DISTANCE = 100f / GameSettings.LayersNumber();

		private float myScaleX = 1;
		private float myScaleY = 1;
		private float myXYAngle;
		/// <summary>
		/// Dirty flags like this one make ApplyTransform write rotation or scale only after a
		/// setter or Reset has raised them; it then clears them.
		/// </summary>
		private bool myXYAngleChanged;
		private float myXZAngle;
		private bool myXZAngleChanged;
		private bool myScaleChanged;

		public bool AutoUpdate = true;
		public bool LocalPosition = true;
		/// <summary>
		/// -1 means no sort index has been assigned; LayerComparer puts such objects before any
		/// with index 0 or more.
		/// </summary>
		private int mySortIndex = -1;
		public float x;
		public float y;
		public float z;
		/// <summary>
		/// Position as of the last ApplyTransform; used to detect an unmoved object and to build
		/// myPrevPosition.
		/// </summary>
		private float oldX;
		private float oldY;
		private float oldZ;
		private BaseObject myBaseObject;

		/// <summary>
		/// Shared by all instances and keyed by object name; entries are only added or changed,
		/// except when LoadTransformRegistry clears the whole map.
		/// </summary>
		private static readonly Dictionary<Str, TransformData> TRANSFORM_REGISTRY = new Dictionary<Str, TransformData>();
		private static readonly Str strConfigTransformDataRegistry = Str.create("Config/transformDataRegistry");
		private bool myIsDecor;
		/// <summary>
		/// -1 means no layer: ApplyTransform then leaves z of a non-decor object as set.
		/// </summary>
		private int myLayer = -1;

		private Vector3 myPrevPosition = Vector3.zero;

		public int GetSortIndex()
		{
			return mySortIndex;
		}

		public void SetSortIndex(int sortingIndex)
		{
			mySortIndex = sortingIndex;
		}

		public bool IsDecor()
		{
			return myIsDecor;
		}

		public void SetIsDecor(bool isDecor)
		{
			// The level object is told only when the flag really flips, so setting the same value
			// twice sends no notice.
			var isChanged = myIsDecor != isDecor;
			myIsDecor = isDecor;
			if (isChanged)
				((EELevelObject)LevelObject.getLevelObject()).changeIsDecorFlag(this);
		}

		public int GetLayer()
		{
			return myLayer;
		}

		public void SetLayer(int aLayer)
		{
			// The event carries the old and new layer and fires before the field changes; setting
			// the same layer fires nothing.
			if (myLayer != aLayer)
				GameContext.eventRouter.fireEvent(new LayerChangedEvent(myBaseObject, myLayer, aLayer));
			myLayer = aLayer;
		}

		public BaseObject GetBaseObject()
		{
			return myBaseObject;
		}

		public void SetBaseObject(BaseObject aBaseObject)
		{
			myBaseObject = aBaseObject;
		}

		public void SetPosition(Vector3 pos)
		{
			x = pos.x;
			y = pos.y;
			z = pos.z;
		}

		public void SetPosition(float aX, float aY)
		{
			x = aX;
			y = aY;
		}

		public void SetPosition(float aX, float aY, float aZ)
		{
			x = aX;
			y = aY;
			z = aZ;
		}

		/// <summary>
		/// The change flags are raised so that the next ApplyTransform writes the identity rotation
		/// and unit scale onto the reused transform. oldX, oldY and oldZ are not reset.
		/// </summary>
		public override void Reset()
		{
			myXYAngle = 0f;
			myXYAngleChanged = true;
			myXZAngle = 0f;
			myXZAngleChanged = true;
			myScaleX = 1f;
			myScaleY = 1f;
			myScaleChanged = true;
			x = 0f;
			y = 0f;
			z = 0f;
			AutoUpdate = true;
			LocalPosition = true;
			SetBaseObject(null);
			myPrevPosition = Vector3.zero;
			myLayer = -1;
			myIsDecor = false;
			SetSortIndex(-1);
		}

		public Vector3 GetPrevPosition()
		{
			return myPrevPosition;
		}

		public void SetXYAngle(float angle)
		{
			myXYAngle = angle;
			myXYAngleChanged = true;
		}

		public void SetXZAngle(float angle)
		{
			myXZAngle = angle;
			myXZAngleChanged = true;
		}

		public float GetXYAngle()
		{
			return myXYAngle;
		}

		public float GetXZAngle()
		{
			return myXZAngle;
		}

		public void SetScale(float aScaleX, float aScaleY)
		{
			myScaleX = aScaleX;
			myScaleY = aScaleY;
			myScaleChanged = true;
		}


		public void SetScaleX(float aScaleX)
		{
			myScaleX = aScaleX;
			myScaleChanged = true;
		}

		public void SetScaleY(float aScaleY)
		{
			myScaleY = aScaleY;
			myScaleChanged = true;
		}

		public float GetScaleX()
		{
			return myScaleX;
		}

		public float GetScaleY()
		{
			return myScaleY;
		}

		public bool IsScaleChanged()
		{
			return myScaleChanged;
		}

		public Vector3 GetScale()
		{
			return new Vector3(myScaleX, myScaleY, 1f);
		}

		public void ClearChangedFlags()
		{
			myXYAngleChanged = false;
			myXZAngleChanged = false;
			myScaleChanged = false;
		}

		public Vector3 GetPosition3D()
		{
			return new Vector3(x, y, z);
		}


		public Vector2 GetPosition2D()
		{
			return new Vector2(x, y);
		}

		public Vector3 GetRoundedPosition()
		{
			// x and y are rounded to two decimal places, z is kept as is.
			return new Vector3(NIMathUtils.roundXdigits(x, 2), NIMathUtils.roundXdigits(y, 2), z);
		}

		/// <summary>
		/// Higher layers get a more negative z, and y adds a small offset within the layer. For
		/// example, with a layer distance of 10, layer 2 at y = 50 gives -20 + 0.25 = -19.75.
		/// </summary>
		public static float ComputeDepth(int aLayer, float aY)
		{
			return -aLayer * LAYERS_DISTANCE + aY / 200f;
		}

		private Vector3 getPositionToBeSet()
		{
			// When x and y have not moved since the last apply, the rounded position is written,
			// which snaps a resting object to two decimal places; while the object moves, the raw
			// values are written.
			if (x == oldX && y == oldY)
				return GetRoundedPosition();
			return GetPosition3D();
		}

		public void ApplyTransform()
		{
			
			// Nothing is applied, and the old-position tracking is not advanced, until a
			// BaseObject is set.
			if (GetBaseObject() == null) return;
			if (LocalPosition)
			{
				GetBaseObject().getEntity().GetComponent<NameComponent>(NameComponent.index);
				
				// z is only recomputed for local positions; world positions use z as stored.
				if (!IsDecor())
				{
					if (GetLayer() != -1)
						z = ComputeDepth(GetLayer(), y);
				}
				else
				{
					// Decor sits one full layer distance beyond the base depth of its layer and
					// ignores y, and each sort step pulls it 0.0001 further. For example, with a
					// distance of 10, layer 0 and sort index 3 give z = -10.0003.
					z = -LAYERS_DISTANCE * (GetLayer() + 1) - GetSortIndex() * 0.0001f;
				}
				
				GetBaseObject().transform.localPosition = getPositionToBeSet();
			}
			else
			{
				GetBaseObject().transform.position = getPositionToBeSet();
			}
			// The previous position is taken before the old values are overwritten, so it holds
			// the position from the apply before this one.
			myPrevPosition = new Vector3(oldX, oldY, oldZ);
			oldX = x;
			oldY = y;
			oldZ = z;

			if (myXYAngleChanged || myXZAngleChanged)
			{
				// The XY angle turns about the z axis and the XZ angle about the y axis; both are
				// written together if either changed.
				GetBaseObject().transform.rotation = Quaternion.Euler(0, myXZAngle, myXYAngle);
				myXYAngleChanged = false;
				myXZAngleChanged = false;
			}
			if (myScaleChanged)
			{
				GetBaseObject().transform.localScale = GetScale();
				myScaleChanged = false;
			}

		}

		/// <summary>
		/// Writes x and y rounded to two decimals and omits them when zero. Scale is written as a
		/// ratio to the name's registry default and angles as differences from it, each omitted
		/// when it equals the default. z is not written.
		/// </summary>
		public override void serialize(JsonSerializer aJsonSerializer)
		{
			base.serialize(aJsonSerializer);
			var ix = NIMathUtils.roundXdigits(x, 2);
			if (ix != 0f)
				aJsonSerializer.add("x", ix);
			var iy = NIMathUtils.roundXdigits(y, 2);
			if (iy != 0f)
				aJsonSerializer.add("y", iy);

			var defScaleX = 1f;
			var defScaleY = 1f;
			var defXYAngle = 0f;
			var defXZAngle = 0f;
			// The name is read back from this same serializer. If it is missing or empty, defaults
			// of 1 and 0 apply; otherwise a registry entry is created for it if none exists.
			var objName = aJsonSerializer.getStr("name");
			if (!Str.isNullOrEmpty(objName))
			{
				var transformData = GetOrCreateTransformData(objName);
				defScaleX = transformData.ScaleX;
				defScaleY = transformData.ScaleY;
				defXYAngle = transformData.XYAngle;
				defXZAngle = transformData.XZAngle;
			}
			// For example, an actual scaleX of 3 with a registry default of 2 is written as 1.5,
			// and unSerialize multiplies it back to 3.
			var scaleX = GetScaleX() / defScaleX;
			if (scaleX != 1f)
				aJsonSerializer.add("scaleX", scaleX);
			var scaleY = GetScaleY() / defScaleY;
			if (scaleY != 1f)
				aJsonSerializer.add("scaleY", scaleY);
			var angle = GetXYAngle() - defXYAngle;
			if (angle != 0f)
				aJsonSerializer.add("angle", angle);
			var angleXZ = GetXZAngle() - defXZAngle;
			// isDecor appears only when true, and the XZ angle is stored only for decor objects.
			if (myIsDecor)
				aJsonSerializer.add("isDecor", myIsDecor);
			if (myIsDecor && angleXZ != 0f)
				aJsonSerializer.add("xzAngle", angleXZ);
			// The layer is always written, including -1.
			aJsonSerializer.add("layerNumber", myLayer);
		}

		/// <summary>
		/// Reverses serialize: missing keys fall back to 0 for x and y, a ratio of 1, a difference
		/// of 0 and layer -1, then the name's registry defaults are reapplied. z is not read.
		/// </summary>
		public override void unSerialize(JsonSerializer aJsonSerializer)
		{
			base.unSerialize(aJsonSerializer);
			x = aJsonSerializer.getFloat("x", 0f);
			y = aJsonSerializer.getFloat("y", 0f);
			var defScaleX = 1f;
			var defScaleY = 1f;
			var defXYAngle = 0f;
			var defXZAngle = 0f;
			var objName = aJsonSerializer.getStr("name");
			if (!Str.isNullOrEmpty(objName))
			{
				var transformData = GetOrCreateTransformData(objName);
				defScaleX = transformData.ScaleX;
				defScaleY = transformData.ScaleY;
				defXYAngle = transformData.XYAngle;
				defXZAngle = transformData.XZAngle;
			}
			var scaleX = aJsonSerializer.getFloat("scaleX", 1f) * defScaleX;
			// A stored or default ratio of 0 would make the object vanish, so it falls back to the
			// plain default scale.
			if (scaleX == 0) scaleX = defScaleX;
			var scaleY = aJsonSerializer.getFloat("scaleY", 1f) * defScaleY;
			if (scaleY == 0) scaleY = defScaleY;
			SetScale(scaleX, scaleY);
			SetXYAngle(aJsonSerializer.getFloat("angle", 0f) + defXYAngle);
			// These fields are set directly, so no decor notice and no LayerChangedEvent fire
			// during loading.
			myIsDecor = aJsonSerializer.getBool("isDecor", false);
			myLayer = aJsonSerializer.getInt("layerNumber", -1);
			// For non-decor objects the XZ angle keeps whatever value it had before loading.
			if (myIsDecor)
				SetXZAngle(aJsonSerializer.getFloat("xzAngle", 0f) + defXZAngle);
		}

		/// <summary>
		/// Brings angles of 360 or more down by whole turns, using the integer part of the angle,
		/// and reflects negative angles. For example, 725 gives 725 - 2*360 = 5, and -30 gives 360
		/// - 30 = 330.
		/// </summary>
		public static float NormalizeAngle(float angle)
		{
			if (angle >= 360)
				angle -= (int)angle / 360 * 360;
			else if (angle < 0)
				angle = 360 - NormalizeAngle(-angle);
			return angle;
		}

		public static void LoadTransformRegistry()
		{
			// Clearing first means entries that exist only in memory are dropped; if the file
			// cannot be read, the registry stays empty.
			TRANSFORM_REGISTRY.Clear();
			var jsonSerializer = JsonSerializer.createFromTextFile(strConfigTransformDataRegistry, false);
			if (jsonSerializer != null)
			{
				var objectsGlobalTransformData = jsonSerializer.getArray("objectsGlobalTransformData");
				for (var i = 0; i < objectsGlobalTransformData.size(); i++)
				{
					var name = objectsGlobalTransformData.getItem(i).getStr("name");
					var scaleX = objectsGlobalTransformData.getItem(i).getFloat("scaleX", 1f);
					var scaleY = objectsGlobalTransformData.getItem(i).getFloat("scaleY", 1f);
					// Angles are read with getInt, while scales are read as floats.
					var angle = objectsGlobalTransformData.getItem(i).getInt("angle", 0);
					var xzAngle = objectsGlobalTransformData.getItem(i).getInt("xzAngle", 0);
					// Entries with no name are skipped; if a name appears twice, the later entry
					// overwrites the earlier one.
					if (!Str.isNullOrEmpty(name))
					{
						var transformData = GetOrCreateTransformData(name);
						transformData.ScaleX = scaleX;
						transformData.ScaleY = scaleY;
						transformData.XYAngle = angle;
						transformData.XZAngle = xzAngle;
					}
				}
			}
		}

		public static void SaveTransformRegistry()
		{
			var jsonSerializer = new JsonSerializer();
			var objectsSerializer = jsonSerializer.addArray("objectsGlobalTransformData", null);
			var names = new List<Str>(TRANSFORM_REGISTRY.Keys);
			// Names are sorted so the written file has a stable order between saves.
			names.Sort();
			foreach (var name in names)
			{
				var transformData = GetOrCreateTransformData(name);
				// Entries at their defaults, such as those created only by lookups during
				// serialization, are left out, and default fields are omitted within each entry.
				if (transformData.IsDefault())
					continue;
				var objectSerializer = objectsSerializer.addItem();
				objectSerializer.add("name", name);
				if (transformData.ScaleX != 1f)
					objectSerializer.add("scaleX", transformData.ScaleX);
				if (transformData.ScaleY != 1f)
					objectSerializer.add("scaleY", transformData.ScaleY);
				if (transformData.XYAngle != 0)
					objectSerializer.add("angle", transformData.XYAngle);
				if (transformData.XZAngle != 0)
					objectSerializer.add("xzAngle", transformData.XZAngle);
			}
			// Writes into the project's resources folder, the same config that
			// LoadTransformRegistry reads.
			var textFile = new TextFile("Assets/Resources/Common/Config/transformDataRegistry.txt");
			textFile.WriteAll(jsonSerializer.serialize());
		}

		public static TransformData GetOrCreateTransformData(Str aName)
		{
			TransformData transfromData;
			// On a miss, a default entry is added, so even lookups grow the registry.
			TRANSFORM_REGISTRY.TryGetValue(aName, out transfromData);
			if (transfromData == null)
			{
				transfromData = new TransformData();
				TRANSFORM_REGISTRY.Add(aName, transfromData);
			}
			return transfromData;
		}

		
	}
}
