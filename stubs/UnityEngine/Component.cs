// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (coroutines, Invoke), with the Unity 4 shortcut properties.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject != null ? _gameObject.transform : null; } }
		public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public bool CompareTag(string t) { return _gameObject.CompareTag(t); }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { _gameObject.GetComponentsInChildren(includeInactive, result); }
		public Component GetComponentInParent(Type type) { return _gameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInParent(type, includeInactive); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { _gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { _gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			_gameObject.SendMessageUpwards(methodName, value, options);
		}

		// Unity 4 shortcuts
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// engine-side hooks for the stand-in's own components (audio, animation...)
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
		internal virtual void OnEngineAdvance(float deltaTime) { }
		internal virtual void OnEngineCloned(Component source, Func<object, object> copy) { }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		/// <summary>True between OnEnable and OnDisable.</summary>
		internal bool _live;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_gameObject != null && _gameObject.activeInHierarchy) Engine.Refresh(this);
			}
		}
		public bool isActiveAndEnabled { get { return _live; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;

		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Engine.Invoke(this, methodName, value, out bool found) as IEnumerator;
			if (!found || routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutines.Start(this, routine, methodName);
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.MethodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.Routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		public void Invoke(string methodName, float time) { Coroutines.Start(this, Invoker(methodName, time, -1), "\0" + methodName); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Coroutines.Start(this, Invoker(methodName, time, repeatRate), "\0" + methodName); }
		public void CancelInvoke() { Coroutines.Stop(this, c => c.MethodName != null && c.MethodName.StartsWith("\0")); }
		public void CancelInvoke(string methodName) { Coroutines.Stop(this, c => c.MethodName == "\0" + methodName); }
		public bool IsInvoking(string methodName) { return Coroutines.Any(this, c => c.MethodName == "\0" + methodName); }
		IEnumerator Invoker(string methodName, float time, float repeatRate)
		{
			if (time > 0) yield return new WaitForSeconds(time);
			do
			{
				if (enabled) Engine.Invoke(this, methodName, null, out _);
				if (repeatRate < 0) yield break;
				yield return new WaitForSeconds(repeatRate);
			} while (true);
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
