/*
 * The pooled players of the older effect systems (SFXAudioSys, SFXPartSys, SFXAnimEffectSys): on
 * Awake every BaseType gets the number of players its subclass asks for (getProps), made by
 * createT under the container (this object), one list per type in TList. getFree hands out an idle
 * player of a type (onInit wakes it) and free gives it back (onFree puts it to sleep). Switching
 * sounds or ambience on and off and the speed come from SXBase.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvtaDor.Effects
{
	public abstract class SFXBase<T> : SXBase where T : Component
	{
		protected Transform container;
		// players by BaseType
		protected List<T>[] TList;
		// idle players by BaseType
		protected List<T>[] freeList;

		protected abstract T createT(BaseType asType, bool loop);

		protected abstract void getProps(BaseType psType, out int count, out bool loop);

		// a player handed out / given back (nothing to do unless the subclass says so)
		protected virtual void onInit(T t)
		{
		}

		protected virtual void onFree(T t)
		{
		}

		protected override void Awake()
		{
			base.Awake();
			container = transform;

			int types = (int)BaseType.Len;
			TList = new List<T>[types];
			freeList = new List<T>[types];
			for (int i = 0; i < types; i++)
			{
				BaseType type = (BaseType)i;
				int count;
				bool loop;
				getProps(type, out count, out loop);
				TList[i] = new List<T>(count);
				freeList[i] = new List<T>(count);
				for (int j = 0; j < count; j++)
				{
					T t = createT(type, loop);
					TList[i].Add(t);
					freeList[i].Add(t);
				}
			}
		}

		// An idle player of the type, woken up; null when all of them are busy.
		public T getFree(BaseType type)
		{
			List<T> free = freeList[(int)type];
			if (free.Count == 0)
			{
				return null;
			}
			T t = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
			onInit(t);
			return t;
		}

		public void free(T t, BaseType type)
		{
			List<T> free = freeList[(int)type];
			if (!free.Contains(t) && TList[(int)type].Contains(t))
			{
				onFree(t);
				free.Add(t);
			}
		}

		public int getFreeCount(BaseType type)
		{
			return freeList[(int)type].Count;
		}
	}
}
