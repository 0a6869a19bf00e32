// Stand-in for the Unity engine's GameObject: tag, layer, activity, components, Find, FindWithTag, SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		/// <summary>False for prefab templates (and clones under construction): such objects are not in the scene.</summary>
		internal bool _inScene;
		internal bool _dontDestroyOnLoad;
		readonly Transform _transform;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			_inScene = inScene;
			if (inScene) Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }
		/// <summary>
		/// Any tag string is accepted here, unlike Unity, which throws when the tag is not defined
		/// in the project's tag list.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }
		/// <summary>
		/// This stub stores any number, while Unity only accepts a layer from 0 to 31 and reports
		/// an error for others.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (_destroyed || !_inScene || !_activeSelf) return false;
				Transform p = _transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			Engine.ActivityChanged(this, was);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c = AttachNew(type);
			if (activeInHierarchy) Engine.Refresh(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Creates and attaches a component without any life-cycle message.</summary>
		internal Component AttachNew(Type type)
		{
			if (type == typeof(Transform)) return _transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) if (type.IsInstanceOfType(c) && c.IsAlive) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in _components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return _components.Where(c => type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return _components.OfType<T>().ToArray(); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			if (includeInactive || ActiveForSearch) CollectInChildren(this, type, includeInactive, found);
			return found.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }

		/// <summary>Active up to the root; prefab templates count as active, so a prefab can be searched before it is instantiated.</summary>
		bool ActiveForSearch { get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.ActiveForSearch); } }

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go._activeSelf) return;
			foreach (Component c in go._components) if (type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in go._transform._children.ToArray()) CollectInChildren(child.gameObject, type, includeInactive, found);
		}

		public Component GetComponentInParent(Type type)
		{
			if (!ActiveForSearch) return null;
			for (Transform t = _transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// inactive objects get no messages
			bool received = activeInHierarchy && Engine.SendToObject(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			if (!go.activeInHierarchy) return false;
			bool received = Engine.SendToObject(go, methodName, parameter);
			foreach (Transform child in go._transform._children.ToArray())
				received |= Broadcast(child.gameObject, methodName, parameter);
			return received;
		}

		// Unity 4 shortcuts
		public Collider collider { get { return GetComponent<Collider>(); } }

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (MatchesPath(go, parts, rooted)) return go;
			}
			return null;
		}
		static bool MatchesPath(GameObject go, string[] parts, bool rooted)
		{
			Transform t = go.transform;
			for (int i = parts.Length - 1; i >= (rooted ? 1 : 0); i--)
			{
				if (t == null || t.gameObject.name != parts[i]) return false;
				t = t.parent;
			}
			return !rooted || t == null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.SceneObjects().Where(go => go.activeInHierarchy && go._tag == tag).ToArray();
		}
	}
}
