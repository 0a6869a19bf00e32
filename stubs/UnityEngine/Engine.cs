// Stand-in for the Unity engine's internal object registry and script life cycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, messages by name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The scene's objects and the script life cycle; driven by FrameLoop.</summary>
	internal static class Engine
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Object> _pendingDestroy = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();

		internal static void Register(GameObject go) { _objects.Add(go); }

		/// <summary>Live objects in the scene, in creation order (a copy, so callers may change the scene).</summary>
		internal static List<GameObject> SceneObjects()
		{
			_objects.RemoveAll(go => go._destroyed);
			return new List<GameObject>(_objects);
		}

		internal static void Clear()
		{
			foreach (GameObject go in _objects)
			{
				go._destroyed = true;
				foreach (Component c in go._components) c._destroyed = true;
			}
			_objects.Clear();
			_pendingDestroy.Clear();
		}

		// ---- messages ----

		static MethodInfo[] Methods(Type type, string name)
		{
			if (!_methods.TryGetValue((type, name), out MethodInfo[] found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
				found = list.ToArray();
				_methods[(type, name)] = found;
			}
			return found;
		}

		/// <summary>Calls the method of that name (public or not, no argument or one) found first from the most derived class.</summary>
		internal static object Invoke(MonoBehaviour mb, string name, object arg, out bool found)
		{
			found = false;
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args;
				if (ps.Length == 0) args = null;
				else if (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)) args = new[] { arg };
				else continue;
				found = true;
				try
				{
					return m.Invoke(mb, args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
					return null;
				}
			}
			return null;
		}

		internal static bool HasMethod(MonoBehaviour mb, string name) { return Methods(mb.GetType(), name).Length > 0; }

		static void Message(MonoBehaviour mb, string name)
		{
			if (!HasMethod(mb, name)) return;
			object result = Invoke(mb, name, null, out _);
			if (result is IEnumerator routine && mb.IsAlive && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, routine, null);
		}

		internal static bool SendToObject(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.IsAlive)
				{
					Invoke(mb, name, arg, out bool found);
					received |= found;
				}
			}
			return received;
		}

		/// <summary>Sends a message to every script on an active object (OnApplicationQuit, OnApplicationPause...).</summary>
		internal static void SendToAll(string name, object arg)
		{
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy) SendToObject(go, name, arg);
		}

		// ---- life cycle ----

		/// <summary>Brings a component's state in line with its object's activity: Awake once, OnEnable/OnDisable on change.</summary>
		internal static void Refresh(Component c)
		{
			if (!c.IsAlive) return;
			bool active = c.gameObject.activeInHierarchy;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && active && !mb._awoken)
			{
				mb._awoken = true;
				Message(mb, "Awake");
				if (!c.IsAlive) return;
				active = c.gameObject.activeInHierarchy;
			}
			Behaviour b = c as Behaviour;
			if (b == null) return;
			bool should = active && b._enabled;
			if (should && !b._live)
			{
				b._live = true;
				b.OnEngineEnable();
				if (mb != null) Message(mb, "OnEnable");
			}
			else if (!should && b._live)
			{
				b._live = false;
				b.OnEngineDisable();
				if (mb != null) Message(mb, "OnDisable");
			}
		}

		/// <summary>Called after something that may have changed whether an object is active in the hierarchy.</summary>
		internal static void ActivityChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			RefreshTree(go, now);
		}

		static void RefreshTree(GameObject go, bool activating)
		{
			if (!go.IsAlive) return;
			if (activating && !go.activeInHierarchy) return;
			foreach (Component c in go._components.ToArray()) Refresh(c);
			if (!activating) Coroutines.StopObject(go);
			foreach (Transform child in go.transform._children.ToArray())
				if (child.gameObject._activeSelf) RefreshTree(child.gameObject, activating);
		}

		/// <summary>Start for every live script that has not started, then Update.</summary>
		internal static void RunStarts()
		{
			foreach (MonoBehaviour mb in LiveScripts())
			{
				if (mb._started || !mb._live) continue;
				mb._started = true;
				Message(mb, "Start");
			}
		}

		internal static void RunUpdate(string name)
		{
			foreach (MonoBehaviour mb in LiveScripts())
				if (mb._started && mb._live && mb.IsAlive) Message(mb, name);
		}

		/// <summary>Advances the engine's own components (audio and animation play state).</summary>
		internal static void AdvanceComponents(float deltaTime)
		{
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go._components.ToArray())
						if (c is Behaviour b && b._live && !(b is MonoBehaviour)) b.OnEngineAdvance(deltaTime);
		}

		static List<MonoBehaviour> LiveScripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go._components)
						if (c is MonoBehaviour mb && mb._live) list.Add(mb);
			return list;
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj) { _pendingDestroy.Add(obj); }

		internal static void RunPendingDestroys()
		{
			// objects destroyed from OnDestroy go in the same frame
			while (_pendingDestroy.Count > 0)
			{
				Object[] due = _pendingDestroy.ToArray();
				_pendingDestroy.Clear();
				foreach (Object o in due)
					if (o.IsAlive) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go) DestroyObject(go);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed. Destroy the game object instead.");
			else if (obj is Component c) DestroyComponent(c);
			else obj._destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			if (go.activeInHierarchy) RefreshTreeDisable(go);
			DestroyTree(go);
			Transform t = go.transform;
			if (t._parent != null) t._parent._children.RemoveAll(x => ReferenceEquals(x, t));
		}

		static void RefreshTreeDisable(GameObject go)
		{
			// runs OnDisable everywhere below, as deactivation would
			foreach (Component c in go._components.ToArray())
				if (c is Behaviour b && b._live)
				{
					b._live = false;
					b.OnEngineDisable();
					if (b is MonoBehaviour mb) Message(mb, "OnDisable");
				}
			Coroutines.StopObject(go);
			foreach (Transform child in go.transform._children.ToArray()) RefreshTreeDisable(child.gameObject);
		}

		static void DestroyTree(GameObject go)
		{
			if (go._destroyed) return;
			foreach (Component c in go._components.ToArray())
			{
				if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) Message(mb, "OnDestroy");
				c._destroyed = true;
			}
			go._destroyed = true;
			foreach (Transform child in go.transform._children.ToArray()) DestroyTree(child.gameObject);
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b && b._live)
			{
				b._live = false;
				b.OnEngineDisable();
				if (b is MonoBehaviour m) Message(m, "OnDisable");
			}
			if (c is MonoBehaviour mb)
			{
				Coroutines.Stop(mb, r => true);
				if (mb._awoken) Message(mb, "OnDestroy");
			}
			c._destroyed = true;
			c.gameObject._components.RemoveAll(x => ReferenceEquals(x, c));
		}

		/// <summary>Destroys the roots not kept by DontDestroyOnLoad, as a level load does.</summary>
		internal static void DestroySceneObjects()
		{
			foreach (GameObject go in SceneObjects())
				if (go.IsAlive && go.transform.parent == null && !go._dontDestroyOnLoad) DestroyObject(go);
		}
	}
}
