/*
 * Component that owns an entity's tweens. Named tweens live in a work queue ordered by name, so
 * that each name holds one tween, and unnamed tweens are kept in a plain list. Lookup and removal
 * by name build a search key from a shared name-only dummy tweener. Reset stops and destroys every
 * tween with completion callbacks suppressed, so the component can be reused.
 */
using System.Collections;
using System.Collections.Generic;
using Tweening;
using App;
using Audio;
using EditorEvents;
using ni.utils.str;

namespace Editor
{
	
	public class TweenController : ComponentKey
	{
		public static readonly int index = ComponentMetaRegistry.Register(typeof(TweenController)).GetIndex();
		/// <summary>
		/// Holds named tweens, ordered and searched by tweenNameComparer.
		/// </summary>
		private readonly PriorityWorkQueue myTweens = new PriorityWorkQueue(tweenNameComparer);
		/// <summary>
		/// Unnamed tweens cannot be searched; they are only dropped in Reset.
		/// </summary>
		private readonly List<ITweener> myNoNameTweens = new List<ITweener>();

		/// <summary>
		/// Name-only key for ceilSearch: every other member does nothing or returns a neutral
		/// value.
		/// </summary>
		private class TweenSearcher : ITweener
		{
			private Str myName;
			
			public ITweener Play(bool forward)
			{
				return null;
			}

			public bool IsCompleted()
			{
				return false;
			}

			public void SetSpeed(float value)
			{
			}

			public void SetCallback(VoidHandler value)
			{
			}

			public ITweener Then(float aDuration, object aTarget, InterpolateFunction aFunction, ObjectHandler aHandler)
			{
				return null;
			}

			public void destroy(bool suppressCompletedDelegate = false)
			{
			}

			public void Stop(bool suppressCompletedDelegate = false)
			{
			}

			public void update(bool suppressCompletedDelegate = false)
			{
			}

			public float GetProgress()
			{
				return 0f;
			}

			public bool IsRunning()
			{
				return false;
			}

			public void Rewind()
			{
			}

			public void SetName(Str value)
			{
				myName = value;
			}

			public Str GetName()
			{
				return myName;
			}
		}
		
		
		private class TweenNameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				var t1 = (ITweener) x;
				var t2 = (ITweener) y;
				var s1 = t1.GetName();
				var s2 = t2.GetName();
				// Tweens without a name sort after every named one.
				if (s1==null && s2==null) return 0;
				if (s1==null) return 1;
				if (s2==null) return -1;
				return s1.CompareTo(s2);
			}
		}

		private static readonly TweenNameComparer tweenNameComparer = new TweenNameComparer();
		/// <summary>
		/// One shared instance whose name is overwritten by each FindTween or destroyTween call.
		/// </summary>
		private static readonly TweenSearcher tweenSearcher = new TweenSearcher();

		public override void Reset()
		{
			foreach (var t in myNoNameTweens)
			{
				t.Stop(true);
				t.destroy(true);
			}

			// Takes the first entry, stops and destroys it, removes it, then asks for a fresh
			// iterator, until the queue returns none.
			var it = myTweens.iterator();
			while (it != null)
			{
				var t = (ITweener) it.current();
				t.Stop(true);
				t.destroy(true);
				myTweens.remove(it);
				it = myTweens.iterator();
			}

			myTweens.clear();
			myNoNameTweens.Clear();
		}

		public void Update()
		{
		}

		public void AddTween(Str name, ITweener tween)
		{
			// A null name sends the tween to the unnamed list; it is not renamed and cannot be
			// found later.
			if (name == null)
			{
				myNoNameTweens.Add(tween);
				return;
			}

			tween.SetName(name);
			// If ceilSearch returns an entry for the name, that tween is stopped and destroyed
			// with its callbacks allowed, and the new tween takes its slot.
			var prevIter = myTweens.ceilSearch(tween);
			if (prevIter != null)
			{
				var t = (ITweener) prevIter.current();
				t.Stop(false);
				t.destroy(false);
				prevIter.setValue(tween);
			}
			else
				myTweens.add(tween);
		}

		public ITweener FindTween(Str name)
		{
			tweenSearcher.SetName(name);
			var iter = myTweens.ceilSearch(tweenSearcher);
			return iter != null ? (ITweener) iter.current() : null;
		}

		public void destroyTween(Str key)
		{
			tweenSearcher.SetName(key);
			// Unlike Reset, this lets the removed tween's completion callback run.
			var iter = myTweens.ceilSearch(tweenSearcher);
			if (iter != null)
			{
				var t = (ITweener) iter.current();
				t.Stop(false);
				t.destroy(false);
				myTweens.remove(iter);
			}
		}
	}
}
