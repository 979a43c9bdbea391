/*
 * Defines dot data with selection and move events, and SpotNode, a point on a layer that may be
 * backed by an entity and tracks the entities blocking it. All nodes share a static set of blocked
 * spots: addBlocker puts a node in, and removeBlocker takes it out when its last blocker leaves
 * and fires SpotUnblocked. Once the set is empty, removeBlocker fires AllSpotsUnblocked and sets
 * the AllSpotsUnblocked logic variable to 1. Position reads and writes the entity's transform when
 * an entity exists and a stored vector otherwise.
 */
using System.Collections.Generic;
using ni.events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.utils.str;
using UnityEngine;
using Tweening;
using Editor;
using EditorEvents;
using App;

namespace ni.game.spots
{
	public class DotSelectedEvent : AbstractEvent
	{
		public Dot dot;
		
		public DotSelectedEvent(Dot dot)
		{
			this.dot = dot;
		}
	}
	
	public class DotMovedEvent : AbstractEvent
	{
		public Dot dot;
		
		public DotMovedEvent(Dot dot)
		{
			this.dot = dot;
		}
	}

	public class Dot
	{
		public long myId = -1;
		public int myAngle = 270;
		public Str myData = Str.Empty;
		public Str myOwner = Str.Empty;
		
		public Vector3 myPosition = Vector3.zero;
		public bool myIsVisibleInEditor = true;
		public bool myIsLocalDot = false;
		public bool myIsLockMovingInEditor = false;

		/// <summary>
		/// Exact zero counts as unset, so a dot deliberately placed at the origin also reads as
		/// default.
		/// </summary>
		public bool isDefaultPosition => myPosition == Vector3.zero;

		/// <summary>
		/// Copies every field one by one into a new Dot.
		/// </summary>
		public Dot clone()
		{
			return new Dot
			{
				myData = myData,
				myId = myId,
				myIsVisibleInEditor = myIsVisibleInEditor,
				myOwner = myOwner,
				myAngle = myAngle,
				myPosition = myPosition,
				myIsLocalDot = myIsLocalDot,
				myIsLockMovingInEditor = myIsLockMovingInEditor
			};
		}
	}

	public class SpotNode
	{
		/// <summary>
		/// Nodes with at least one blocker; shared by all nodes, and its size is blockersCount.
		/// </summary>
		private static readonly HashSet<SpotNode> myBlockedSpots = new HashSet<SpotNode>();

		private static readonly Str str_AllSpotsUnblocked = Str.create("AllSpotsUnblocked");
		/// <summary>
		/// One event instance each, reused on every fire.
		/// </summary>
		private static readonly ActionEvent myAllSpotsUnblocked = new ActionEvent("AllSpotsUnblocked");
		public static readonly ActionEvent mySpotUnblocked = new ActionEvent("SpotUnblocked");

		public Entity myEntity;
		private Vector3 myPosition;
		public int myType;
		public int myLayer;
		/// <summary>
		/// Only used when createEntity builds the entity.
		/// </summary>
		public float myRadius = 0.24f;
		private readonly Spot mySpot;
		private readonly bool myPathTerminator;
        
		private readonly List<ForwardingEntity> myBlockers = new List<ForwardingEntity>();

		/// <summary>
		/// With an entity given, its SpotComponent's spot is linked back to this node; the stored z
		/// comes from ObjectTransform.ComputeDepth of layer and y.
		/// </summary>
		public SpotNode(int type, float x, float y, int layer, Entity entity = null, bool isPathTerminator = false)
		{
			myType = type;
			myLayer = layer;
			myPathTerminator = isPathTerminator;
            
			myEntity = entity;
			if (myEntity != null)
			{
				mySpot = myEntity.GetComponent<SpotComponent>(SpotComponent.index).mySpot;
				mySpot.mySpotData = this;
			}
			
			myPosition = new Vector3(x, y, ObjectTransform.ComputeDepth(layer, y));
		}

		public Vector3 Position
		{
			get
			{
				if (myEntity != null)
				{
					return myEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition3D();
				}

				return myPosition;
			}

			set
			{
				if (myEntity != null)
				{
					myEntity.GetComponent<ObjectTransform>(ObjectTransform.index).SetPosition(value);
				}
				else
				{
					myPosition = value;
				}
			}
		}

		public bool isTerminator()
		{
			return myPathTerminator;
		}

		public bool isBlocked()
		{
			return myBlockers.Count > 0;
		}

		/// <summary>
		/// The list allows duplicates, so a blocker added twice needs two removals before the spot
		/// counts as free.
		/// </summary>
		public void addBlocker(ForwardingEntity blocker)
		{
			myBlockers.Add(blocker);
			myBlockedSpots.Add(this);
		}

		/// <summary>
		/// Returns the live list, so changes to it affect isBlocked.
		/// </summary>
		public List<ForwardingEntity> getBlockers()
		{
			return myBlockers;
		}
		
		public void removeBlockers()
		{
			// Walks backwards because removeBlocker deletes from the list being walked.
			for (int i = myBlockers.Count - 1; i >= 0; --i)
			{
				ForwardingEntity _blocker = myBlockers[i];
				removeBlocker(_blocker);
			}
		}
		
		/// <summary>
		/// Even for a blocker not in the list, an empty list fires SpotUnblocked again, and an
		/// empty global set fires AllSpotsUnblocked again.
		/// </summary>
		public void removeBlocker(ForwardingEntity blocker)
		{
			myBlockers.Remove(blocker);

			if (myBlockers.Count == 0)
			{
				myBlockedSpots.Remove(this);
				
				GameContext.eventRouter.fireEvent(mySpotUnblocked);
			}

			// Checked after this node may have left the shared set, so the last freed spot
			// triggers the global event.
			if (blockersCount() == 0)
			{
				GameContext.eventRouter.fireEvent(myAllSpotsUnblocked);
				GameContext.logicManager.getVariable(str_AllSpotsUnblocked).setValue(1);
			}
		}
		
		public static int blockersCount()
		{
			return myBlockedSpots.Count;
		}

		/// <summary>
		/// Empties only the shared set; per-node blocker lists stay as they are and no event fires.
		/// </summary>
		public static void clearBlockers()
		{
			myBlockedSpots.Clear();
		}

		/// <summary>
		/// Replaces myEntity with a new spot entity built from the stored position rather than
		/// Position, and links it back to this node.
		/// </summary>
		public void createEntity(bool isVisible)
		{
			myEntity = SpotManager._sys_createEntityForSpot(myType, myPosition.x, myPosition.y, myLayer, myRadius);
			SpotComponent _entitySpot = myEntity.GetComponent<SpotComponent>(SpotComponent.index);
			_entitySpot.mySpot.mySpotData = this;
			_entitySpot.mySpot.rendererHolder.Enabled = isVisible;
			_entitySpot.mySpot.TransformDataComponent.AutoUpdate = isVisible;
			// Applied once directly, so the transform is set even when auto-update is turned off
			// for hidden spots.
			_entitySpot.mySpot.TransformDataComponent.ApplyTransform();
		}
	}
}
