using System;
using System.Collections.Generic;
using ni.game.based;
using ni.utils.collection;
using UnityEngine;
using Tweening;
using Collections;
using EditorEvents;
using Editor;
using App;

namespace ni.game.based
{
	/// <summary>
	/// Менеджер игровых объектов.
	/// Управляет выбором слота для отображения, уровнем и типом (декоратор или нет).
	/// Ничего не создает.
	/// Для расширения (удаления объекта, или "Разбивки" объекта, например) необходимо будет расширить метод "changeEntityLayer",
	/// или переписать его для более сложных преобразований.
	/// </summary>
	public class LevelObjectsManager
	{
		/// <summary>
		/// One view per layer over that layer's game-object list followed by its decor list; it is
		/// built from the same list instances, so swapLayers rebuilds it.
		/// </summary>
		private readonly EntityLayer<ForwardingEntity>[] myAllObjects;
		/// <summary>
		/// One empty list per layer; the count comes from GameSettings.LayersNumber().
		/// </summary>
		private static List<ForwardingEntity>[] initialiseLayers()
		{
			List<ForwardingEntity>[] d = new List<ForwardingEntity>[GameSettings.LayersNumber()];
			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				d[i] = new List<ForwardingEntity>();
			}

			return d;
		}

		/// <summary>
		/// Field initializers run before the constructor body, so both arrays are filled when the
		/// constructor builds myAllObjects.
		/// </summary>
		private readonly List<ForwardingEntity>[] myGameObjects = initialiseLayers();
		private readonly List<ForwardingEntity>[] myDecors = initialiseLayers();

		public LevelObjectsManager()
		{
			myAllObjects = new EntityLayer<ForwardingEntity>[GameSettings.LayersNumber()];
			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				myAllObjects[i] = new EntityLayer<ForwardingEntity>(new List<ForwardingEntity>[]
				{
					myGameObjects[i],myDecors[i]
				});
			}
		}

		/// <summary>
		/// Returns the internal array itself, not a copy.
		/// </summary>
		public List<ForwardingEntity>[] getAllGameObjects()
		{
			return myGameObjects;
		}

		public IIndexedCollection<ForwardingEntity> getLayerEntities(int layer)
		{
			return myAllObjects[layer];
		}

		/// <summary>
		/// Clamps the layer into range (with 5 layers, 7 becomes 4 and -1 becomes 0), then picks
		/// the list by the current decor flag.
		/// </summary>
		private List<ForwardingEntity> getList(int layer, ObjectTransform transformComponent)
		{
			if (layer >= GameSettings.LayersNumber())
			{
				layer = GameSettings.LayersNumber() - 1;
			}
			else if (layer < 0)
			{
				layer = 0;
			}

			if (transformComponent.IsDecor())
			{
				return myDecors[layer];
			}
			else
			{
				return myGameObjects[layer];
			}
		}

		/// <summary>
		/// A decor's sort index equals its position in its layer's decor list; rerun after any
		/// change to that list's order or membership.
		/// </summary>
		private void refreshDecorIndexes(int layer)
		{
			var decors = myDecors[layer];
			for (int i = 0; i < decors.Count; i++)
			{
				decors[i].GetComponent<ObjectTransform>(ObjectTransform.index).SetSortIndex(i);
			}
		}

		/// <summary>
		/// Меняет флаг у компонента игрового объекта isDecor и перемещает в новый список.
		/// Из деков в игровые они переносятся с верхней точкой.
		/// </summary>
		public void changeIsDecorFlag(ObjectTransform transformComponent)
		{
			// Expects the flag already flipped: the entity leaves the list of its old kind and
			// joins the list of its new kind. Layer -1 means not placed, and an entity missing
			// from the old list is not added anywhere.
			var entity = (ForwardingEntity)((ComponentKey)transformComponent).GetOwner().Unwrap();
			bool res;
			int layer = transformComponent.GetLayer();

			if (layer == -1)
				return;

			if (transformComponent.IsDecor())
			{
				res = myGameObjects[layer].Remove(entity);
			}
			else
			{
				res = myDecors[layer].Remove(entity);
			}

			if (res)
			{
				if (transformComponent.IsDecor())
				{
					myDecors[layer].Add(entity);
					refreshDecorIndexes(layer);
				}
				else
				{
					myGameObjects[layer].Add(entity);
				}
			}
		}

		/// <summary>
		/// Добавить в необходимый список.
		/// На вход получаем объект и слот, который мы хотим добавить.
		/// Возвращаем его трансформ компонент.
		/// </summary>
		public ObjectTransform addEntity(int layer, Entity entity)
		{
			// Получаем трансформацию по слоту.
			var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			// For decors the clamped layer is also what SetLayer stores; for game objects only
			// getList clamps it.
			if (transform.IsDecor())
			{
				layer = Math.Max(0, Math.Min(layer, GameSettings.LayersNumber() - 1));
			}
			// Получить список объектов по слоту и трансформации(дека/игровой объект).
			getList(layer, transform)
				// Помещаем в него entity
				.Add((ForwardingEntity)entity);
			// Меняем слот для указанной трансформации.
			transform.SetLayer(layer);

			// Appended last, so the new decor gets sort index Count - 1.
			if (transform.IsDecor())
			{
				refreshDecorIndexes(layer);
			}

			return transform;
		}

		/// <summary>
		/// Удаление.
		/// </summary>
		public void removeEntity(Entity entity)
		{
			// The stored layer and decor flag must still be the ones the entity was filed under.
			var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			// Трансформация уже знает свой слот, берем его. Получаем список по слоту и трансформации.
			getList(transform.GetLayer(), transform)
				// Убираем entity из списка.
				.Remove((ForwardingEntity)entity);
			SpotManager.removeSpot(entity);
		}

		/// <summary>
		/// Перемещене в другой список.
		/// </summary>
		public void changeEntityLayer(int layer, Entity entity)
		{
			// Removes using the old layer before addEntity overwrites it through SetLayer.
			var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			getList(transform.GetLayer(), transform)
				.Remove((ForwardingEntity)entity);
			addEntity(layer, entity);
		}

		/// <summary>
		/// Меняет entity с entity с ближайшим снизу индексом.
		/// </summary>
		public void moveEntityUpOnLayer(Entity entity)
		{
			var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			int layer = transform.GetLayer();
			var list = getList(layer, transform);
			int index = list.IndexOf((ForwardingEntity)entity);
			// The last entry is already on top; there is nothing to swap with.
			if (index == list.Count - 1)
			{
				return;
			}

			var upperEntity = list[index + 1];
			list[index + 1] = (ForwardingEntity)entity;
			list[index] = upperEntity;

			if (transform.IsDecor())
			{
				refreshDecorIndexes(layer);
			}
		}

		/// <summary>
		/// Меняет entity с entity с ближайшим сверху индексом.
		/// </summary>
		public void moveEntityDownOnLayer(Entity entity)
		{
			var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			int layer = transform.GetLayer();
			var list = getList(layer, transform);
			int index = list.IndexOf((ForwardingEntity)entity);
			// The first entry is already at the bottom.
			if (index == 0)
			{
				return;
			}

			var downEntity = list[index - 1];
			list[index - 1] = (ForwardingEntity)entity;
			list[index] = downEntity;

			if (transform.IsDecor())
			{
				refreshDecorIndexes(layer);
			}
		}

		/// <summary>
		/// Меняет entity с entity следующей или сверху или снизу в контексте пересечения.
		/// С вышестоящей или нижящей entity contexta не пересекается.
		/// </summary>
		public void moveEntityUpOnLayerInContext(ForwardingEntity entity)
		{
			var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			int layer = transform.GetLayer();
			var list = getList(layer, transform);
			int index = list.IndexOf(entity);
			if (index == list.Count - 1)
			{
				return;
			}

			// Target is the nearest later entry whose max AABB intersects this one, or index + 1
			// if none does. After the removal, inserting at that index lands just after it: in
			// [A,B,C,D], if A meets C at 2, the result is [B,C,A,D].
			int indexTarget = getContextTargetIndexUp(index, transform, list);

			list.Remove(entity);
			// The target was the last entry, so after the removal the entity is appended.
			if (indexTarget == list.Count)
			{
				list.Add(entity);
			}
			else
			{
				list.Insert(indexTarget, entity);
			}

			if (transform.IsDecor())
			{
				refreshDecorIndexes(layer);
			}
		}

		/// <summary>
		/// / Меняет entity с entity следующей или сверху или снизу в контексте пересечения.
		/// С вышестоящей или нижящей entity contexta не пересекается.
		/// </summary>
		public void moveEntityDownOnLayerInContext(ForwardingEntity entity)
		{
			var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			int layer = transform.GetLayer();
			var list = getList(layer, transform);
			int index = list.IndexOf(entity);
			if (index == 0)
			{
				return;
			}

			// The target is before the entity, so the removal doesn't shift it and the insert
			// lands just before it: in [A,B,C,D], if D meets B at 1, the result is [A,D,B,C].
			int indexTarget = getContextTargetIndexDown(index, transform, list);

			list.Remove(entity);
			list.Insert(indexTarget, entity);

			if (transform.IsDecor())
			{
				refreshDecorIndexes(layer);
			}
		}

		private int getContextTargetIndexUp(int index, ObjectTransform transformComponent, List<ForwardingEntity> list)
		{
			var object0 = transformComponent.GetBaseObject();
			var pos0 = object0.transform.position;
			var aabb0 = object0.calculateMaxAABB();

			for (int i = index + 1; i < list.Count; i++)
			{
				var object1 = list[i].GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject();
				var pos1 = object1.transform.position;
				var aabb1 = object1.calculateMaxAABB();
				if (BaseObject.areIntersected(pos0, aabb0, pos1, aabb1))
				{
					return i;
				}
			}

			return index + 1;
		}

		private int getContextTargetIndexDown(int index, ObjectTransform transformComponent, List<ForwardingEntity> list)
		{
			var object0 = transformComponent.GetBaseObject();
			var pos0 = object0.transform.position;
			var aabb0 = object0.calculateMaxAABB();

			for (int i = index - 1; i >= 0; i--)
			{
				var object1 = list[i].GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject();
				var pos1 = object1.transform.position;
				var aabb1 = object1.calculateMaxAABB();
				if (BaseObject.areIntersected(pos0, aabb0, pos1, aabb1))
				{
					return i;
				}
			}

			return index - 1;
		}

		/// <summary>
		/// Отсортировывает выбранные объекты по оси Z, а затем перемещает их
		/// на самый верх.
		/// </summary>
		public void moveEntityTopOnLayer(List<ForwardingEntity> entities)
		{
			// Sorts and empties the caller's list. Non-decors are dropped unmoved. Working from
			// the end and inserting each at 0 keeps the sorted order: [X,Y,Z] leaves the layer
			// starting X,Y,Z.
			entities.Sort(ObjectTransform.myDecorComparator);
			while (entities.Count > 0)
			{
				var entity = entities[entities.Count - 1];
				var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
				if (!transform.IsDecor())
				{
					entities.RemoveAt(entities.Count - 1);
					continue;
				}

				int layer = transform.GetLayer();
				var list = myDecors[layer];
				int index = entities.IndexOf(entity);
				if (index != -1)
				{
					list.Remove(entity);
					list.Insert(0, entity);
					entities.RemoveAt(index);
				}

				refreshDecorIndexes(layer);
			}
		}

		/// <summary>
		/// Отсортировывает выбранные объекты по оси Z, а затем перемещает их
		/// на самый нижний.
		/// </summary>
		public void moveEntityBottomOnLayer(List<ForwardingEntity> entities)
		{
			// Working from the start and appending each keeps the sorted order: [X,Y,Z] leaves the
			// layer ending X,Y,Z.
			entities.Sort(ObjectTransform.myDecorComparator);
			while (entities.Count > 0)
			{
				var entity = entities[0];
				var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
				if (!transform.IsDecor())
				{
					entities.RemoveAt(0);
					continue;
				}

				int layer = transform.GetLayer();
				var list = myDecors[layer];
				int index = entities.IndexOf(entity);
				if (index != -1)
				{
					list.Remove(entity);
					list.Add(entity);
					entities.RemoveAt(index);
				}

				refreshDecorIndexes(layer);
			}
		}

		/// <summary>
		/// Полный обмен listов (слоев) игровых объектов и декораций.
		/// </summary>
		public void swapLayers(int layer, int anotherLayer)
		{
			// The same layer or an out-of-range one is a no-op.
			if (layer == anotherLayer || layer < 0 || anotherLayer < 0 || layer >= GameSettings.LayersNumber() || anotherLayer >= GameSettings.LayersNumber())
			{
				return;
			}

			// Every transform gets its new layer first, so it matches the list it ends up in.
			var objs = myGameObjects[layer];
			for (int i = 0; i < objs.Count; i++)
			{
				objs[i].GetComponent<ObjectTransform>(ObjectTransform.index).SetLayer(anotherLayer);
			}

			var decors = myDecors[layer];
			for (int i = 0; i < decors.Count; i++)
			{
				decors[i].GetComponent<ObjectTransform>(ObjectTransform.index).SetLayer(anotherLayer);
			}

			var objs2 = myGameObjects[anotherLayer];
			for (int i = 0; i < objs2.Count; i++)
			{
				objs2[i].GetComponent<ObjectTransform>(ObjectTransform.index).SetLayer(layer);
			}

			var decors2 = myDecors[anotherLayer];
			for (int i = 0; i < decors2.Count; i++)
			{
				decors2[i].GetComponent<ObjectTransform>(ObjectTransform.index).SetLayer(layer);
			}

			myGameObjects[layer] = objs2;
			myGameObjects[anotherLayer] = objs;
			myDecors[layer] = decors2;
			myDecors[anotherLayer] = decors;
			// New views are made from the swapped lists so getLayerEntities pairs each index with
			// the lists now stored there.
			myAllObjects[layer] = new EntityLayer<ForwardingEntity>(new List<ForwardingEntity>[] { objs2, decors2 });
			myAllObjects[anotherLayer] = new EntityLayer<ForwardingEntity>(new List<ForwardingEntity>[] { objs, decors });
		}

		public void processLayerChangedEvent(LayerChangedEvent evt)
		{
			var entity = evt.myObject.getEntity();
			var transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);

			// -1 on the old side means a fresh placement; -1 on the new side means a removal only.
			if (evt.myOldLayer != -1)
			{
				getList(evt.myOldLayer, transform)
					.Remove(entity);
			}

			if (evt.myNewLayer != -1)
			{
				getList(evt.myNewLayer, transform)
					.Add(entity);
				if (transform.IsDecor())
				{
					refreshDecorIndexes(evt.myNewLayer);
				}
			}
		}
	}
}
