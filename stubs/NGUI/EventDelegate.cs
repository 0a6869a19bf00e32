// Stand-in for the UI library's EventDelegate: a callback kept in a list (a button's onClick, a toggle's
// or input's onChange); the lists run in order. A delegate is either a callback given in code or a
// target component and method name given in a prefab.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>Component whose parameterless method <see cref="methodName"/> runs (prefab form).</summary>
	public MonoBehaviour target;
	public string methodName;

	[NonSerialized] private Callback mCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public bool Execute()
	{
		if (mCallback == null && target != null && !string.IsNullOrEmpty(methodName))
		{
			// The method may sit on another component of the target's object.
			foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
			{
				MethodInfo method = FindMethod(mb.GetType());
				if (method == null) continue;
				mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mb, method);
				break;
			}
		}

		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	private MethodInfo FindMethod(Type type)
	{
		for (; type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null && method.ReturnType == typeof(void)) return method;
		}
		return null;
	}

	private bool Matches(Callback callback)
	{
		return mCallback != null && mCallback.Equals(callback);
	}

	/// <summary>Runs every delegate of the list in order; delegates added or removed meanwhile do not disturb the run.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null) del.Execute();
		}
	}

	/// <summary>Adds the callback unless the list already holds it; returns the delegate in the list.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null) return null;
		foreach (EventDelegate del in list)
		{
			if (del != null && del.Matches(callback)) return del;
		}
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	/// <summary>Replaces the list's contents with the one callback.</summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		list.Clear();
		if (callback != null) list.Add(new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Matches(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
