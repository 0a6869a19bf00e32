namespace Teldelix.Core.Events {

	/// <summary>
	/// The EventManager is a singleton object that manages all Events in a project.
	/// Events objects are basically lists of global & scene-based delegates you
	/// can call and subscribe to.
	///
	/// EventManager provides methods to register new Events, as well as flush
	/// groups of events (usually during scene changes or other project context
	/// changes).
	/// </summary>
	public static class EventManager {
		/// <summary>
		/// Descritor for the scope of an event; global events can be registered &
		/// be accessible no matter the scene; scene level events are only available
		/// in the current scene. When a scene is changed, all scene-based events are
		/// removed.
		/// </summary>
		public enum EventScope {
			/// <summary>
			/// Specifies that the event is global & persistent between scene changes.
			/// </summary>
			Global,

			/// <summary>
			/// Specifies that the event is local to the current scene & will be
			/// flushed & disposed upon a scene change.
			/// </summary>
			Scene
		}

		/// <summary>
		/// Generic event delegate that the EventManager calls for subscribers
		/// using the AddListener method. This delegate supports Unity3D's standard
		/// optional parameters.
		/// </summary>
		/// <param name="parameters">The optional data object that the Event provides to its subscribers.</param>
		public delegate void EventDelegate(EventObjectParameter? parameters);

		/// <summary>
		/// Cache of global events; global events are events that can exist between
		/// scene changes & are most likely to be subscribed to globally.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, EventObject> _globalEvents = new System.Collections.Generic.Dictionary<string, EventObject>();

		/// <summary>
		/// Cache of scene-level events; scene level events are events that will be
		/// flushed & destroyed during a scene change; these are usually the most
		/// transient of event-types.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, EventObject> _sceneEvents = new System.Collections.Generic.Dictionary<string, EventObject>();

		/// <summary>
		/// Set by the first call to Initialize; every public entry point except Get calls
		/// Initialize first, so the caches are only cleared once per domain.
		/// </summary>
		private static bool _initialized = false;

		public static void Initialize() {
			if (!_initialized) {
				_globalEvents.Clear ();
				_sceneEvents.Clear ();
				_initialized = true;
			}
		}

		/// <summary>
		/// Gets the specified event object based on its type name.
		/// </summary>
		/// <returns>The event object, or null if it cannot be found.</returns>
		/// <param name="name">The name of the event (e.g. "IntroStart").</param>
		public static EventObject Get (string name) {
			// Null or empty names never reach CleanName, so Trim is never called on null.
			if ( string.IsNullOrEmpty (name) ) {
				return null;
			}

			EventObject result = null;
			// Names are trimmed before lookup, so " Intro " and "Intro" address the same event.
			CleanName(ref name);
			
			// Check scene events first; overlapping scene & global event names
			// will favor the scene event
			if ( _sceneEvents.ContainsKey( name ) ) {
				result = _sceneEvents[name];
			} else if ( _globalEvents.ContainsKey( name ) ) {
				result = _globalEvents[name];
			}

			return result;
		}

		/// <summary>
		/// Registers a new event listener (Event Delegate) with a pre-existing Event Object, the one
		/// that Get returns for the name, Scene or Global. If a non-existing event name is given, a new
		/// Scene event object is created.
		/// </summary>
		/// <param name="name">Required. The name of the event.</param>
		/// <param name="callback">Required. The callback delegate; can be an anonymous method.</param>
		public static void AddListener(string name, EventDelegate callback) {
			// A listener joins the event that Get finds, so one added to a Global event is kept
			// through Flush(Scene).
			Initialize();

			if ( string.IsNullOrEmpty( name ) ) {
				return;
			}
			CleanName(ref name);

			// Trimming can leave an all-whitespace name empty, so this check is still needed after
			// the IsNullOrEmpty test.
			if ( name.Length > 0 ) {
				// Creates the scene event when missing, so subscribing before registration works.
				EventObject evt = Get( name ) ?? ReturnEvent( name, EventScope.Scene );
				if (evt != null) {
					evt.Add( callback );
				}
			}
		}

		/// <summary>
		/// Removes an anonymous event handler from the EventManager object.
		/// </summary>
		/// <param name="name">Name of the event to register with.</param>
		/// <param name="callback">Anonymous function; required.</param>
		public static void RemoveListener(string name, EventDelegate callback) {
			Initialize();

			if (string.IsNullOrEmpty (name)) {
				return;
			}
			CleanName(ref name);

			// Both caches are searched, since AddListener joins a Global event when only that
			// exists.
			if ( _sceneEvents.ContainsKey( name ) ) {
				_sceneEvents[name].Remove(callback);
			}
			if ( _globalEvents.ContainsKey( name ) ) {
				_globalEvents[name].Remove(callback);
			}
		}

		/// <summary>
		/// Registers an event with the event manager.
		/// </summary>
		/// <returns>The event.</returns>
		/// <param name="eventName">Event name.</param>
		public static EventObject RegisterEvent(string name) {
			// A single-argument registration lands in Scene scope and will be flushed on scene
			// change.
			return RegisterEvent (name, EventScope.Scene);
		}

		/// <summary>
		/// Registers an event with the event manager.
		/// </summary>
		/// <returns>The event.</returns>
		/// <param name="name">Event name.</param>
		/// <param name="scope">Event scope.</param>
		public static EventObject RegisterEvent(string name, EventScope scope) {
			Initialize();

			if ( string.IsNullOrEmpty( name ) ) {
				return null;
			}

			CleanName(ref name);
			// Registering an existing name returns the existing object and keeps its subscribers;
			// duplicates are never created within one scope.
			return ReturnEvent(name, scope);
		}

		/// <summary>
		/// Removes a global or scene-based event from the event cache.
		/// </summary>
		/// <param name="eventObject">Event object.</param>
		public static void RemoveEvent (EventObject eventObject) {
			Initialize();

			// The cache is chosen from the object's own Scope, and only the object registered
			// there is disposed of and removed; another object of the same name is left alone.
			System.Collections.Generic.Dictionary<string, EventObject> events =
				GetEventsListByScope (eventObject.Scope);
			if (events.ContainsKey (eventObject.Name) && events[eventObject.Name] == eventObject) {
				eventObject.Dispose ();
				events.Remove (eventObject.Name);
			}
		}

		/// <summary>
		/// Flush all events (clear them) of a particular event scope. Use this method
		/// during scene changes to remove events that are no longer needed in the new
		/// scene.
		/// </summary>
		/// <param name="scope">Scope.</param>
		public static void Flush (EventScope scope) {
			Initialize();

			System.Collections.Generic.Dictionary<string, EventObject> events =
				GetEventsListByScope (scope);
			// Every event is disposed before the dictionary is cleared, so objects still held
			// elsewhere stop calling their old subscribers.
			foreach (EventObject evt in events.Values) {
				evt.Dispose ();
			}
			events.Clear ();
		}

		private static void CleanName (ref string name) {
			name = name.Trim ();
		}

		private static System.Collections.Generic.Dictionary<string, EventObject>
		GetEventsListByScope (EventScope scope)
		{
			switch (scope) {
			case EventScope.Scene:
				return _sceneEvents;
			// Any scope other than Scene maps to the Global cache.
			default:
				return _globalEvents;
			}
		}

		private static EventObject ReturnEvent (string name, EventScope scope)
		{
			EventObject result = null;

			if ( !string.IsNullOrEmpty( name ) ) {
				System.Collections.Generic.Dictionary<string, EventObject>
					events = GetEventsListByScope (scope);

				// A name may exist in both caches at once; Get then returns the Scene one.
				if (!events.ContainsKey (name)) {
					result = new EventObject (name, scope);
					events.Add (name, result);
				} else {
					result = events [name];
				}
			}

			return result;
		}
	}

	/// <summary>
	/// Event object class that represents an Event that can be called & subscribed
	/// to via EventManager. It features a scope to determine whether the event is
	/// persistent through scene changes or local exclusively to the current scene.
	/// </summary>
	public class EventObject : System.IDisposable {

		/// <summary>
		/// Internal storage variable only accessible through the Name property.
		/// </summary>
		private string _name;

		/// <summary>
		/// Internal storage variable only accessible through the Scope property.
		/// </summary>
		private EventManager.EventScope _scope;

		/// <summary>
		/// Private storage variable for the events delegates. All events make use
		/// of the MulticastDelgate (+= & -= operators) to add callbacks to invoke
		/// upon calling the event.
		/// </summary>
		private event EventManager.EventDelegate _action = null;

		/// <summary>
		/// Read-only property for the name of the event; use this to register an
		/// listener or to call it.
		/// </summary>
		public string Name {
			get {
				return _name;
			}
		}

		/// <summary>
		/// Read-only property that provides the current scope of the event (Global or
		/// Scene Level).
		/// </summary>
		public EventManager.EventScope Scope {
			get {
				return _scope;
			}
		}

		/// <summary>
		/// Constructor for a new event in Scene-Level scope; any instance of a new, non-declared
		/// event name will only be in Scene scope (passing in a name in Global scope when you have
		/// a previously defined Scene event will have no effect; you must call an Event in its specifically
		/// scence scene).
		/// </summary>
		/// <param name="name">The name of the event; required.</param>
		public EventObject (string name)
		{
			_name = name;
			_scope = EventManager.EventScope.Scene;
			_action = null;
		}

		/// <summary>
		/// Constructor for a new event with a custom event scope; the primary way to create a new, unique event,
		/// in Global scope, that is persistent between scene changes.
		/// </summary>
		/// <param name="name">The name of the event; required.</param>
		/// <param name="scope">The scope of the event; required.</param>
		public EventObject (string name, EventManager.EventScope scope) {
			_name = name;
			_scope = scope;
			_action = null;
		}

		/// <summary>
		/// Calls the event; use the optional parameters variable to transmit any data to the event handling
		/// bodies (the methods that have subscribed to the event call).
		/// </summary>
		/// <param name="parameters">Optional; any data object to transmit to the event.</param>
		public void Call (EventObjectParameter? parameter) {
			// With no subscribers, calling is a no-op.
			if ( _action != null ) {
				_action ( parameter );
			}
		}

		/// <summary>
		/// Call the event without any parameters (see the overload for calling the event with parameters).
		/// </summary>
		public void Call () {
			Call ( null );
		}

		/// <summary>
		/// Adds a subscriber to the event.
		/// </summary>
		/// <param name="callback">The delegate to be called at event return; can be an anonymous method.</param>
		public void Add (EventManager.EventDelegate callback) {
			_action += callback;
		}

		/// <summary>
		/// Removes a subscriber.
		/// </summary>
		/// <param name="callback">The delegate to be removed from the event call's return methods.</param>
		public void Remove (EventManager.EventDelegate callback) {
			_action -= callback;
		}

		/// <summary>
		/// Destroys & removes all subscribers from the event; should only be called if
		/// the event is being disposed of.
		/// </summary>
		public void Dispose () {
			// Only drops subscribers; the object stays usable and Add can subscribe again.
			_action = null;
		}
	}

	/// <summary>
	/// Currently unused; reserved for additional features.
	/// </summary>
	[System.Serializable]
	public class EventObjectData
	{
		/// <summary>
		/// Currently unused; reserved for additional features.
		/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip ("The name of the event data")]
		private string _name;

		/// <summary>
		/// Currently unused; reserved for additional features.
		/// </summary>
		[UnityEngine.Tooltip ("The stringified representation of the data")]
		[UnityEngine.SerializeField]
		private string _parameter;

		/// <summary>
		/// Currently unused; reserved for additional features.
		/// </summary>
		[UnityEngine.Tooltip ("The type of the data")]
		[UnityEngine.SerializeField]
		private EventObjectParameter.ValueType _type;

		/// <summary>
		/// Currently unused; reserved for additional features.
		/// </summary>
		public EventObjectData () {}

		/// <summary>
		/// Currently unused; reserved for additional features.
		/// </summary>
		public string Name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}

		///*<summary>
		//Currently unused; reserved for additional features.
		//</summary>*/
		public EventObjectParameter Parameter {
			get {
				// When the stored string does not parse as the stored type, the getter falls back
				// to an Integer parameter of 0.
				EventObjectParameter? result = Convert (_parameter, _type);
				if ( result == null ) {
					return new EventObjectParameter( 0 );
				} else {
					return (EventObjectParameter)result;
				}
			}
			set {
				if ( value.Type == EventObjectParameter.ValueType.Object ) {
					// Object values are stored as the type name of the parameter struct, not the
					// wrapped object, and read back as a String parameter.
					_parameter = value.GetType().Name;
				} else {
					_parameter = value.ToString();
				}
				_type = value.Type;
			}
		}

		///*<summary>
		//Currently unused; reserved for additional features.
		//</summary>*/
		public EventObjectParameter.ValueType Type {
			get {
				return _type;
			}
			set {
				_type = value;
			}
		}

		///*<summary>
		//Currently unused; reserved for additional features.
		//</summary>*/
		public void Call () {
			if ( string.IsNullOrEmpty(_name) ) {
				return;
			}

			EventObject evt = EventManager.Get(_name);
			if ( evt != null ) {
				// Passes null to subscribers when the stored text does not parse as the stored
				// type.
				evt.Call ( Convert (_parameter, _type) );
			}
		}

		///*<summary>
		//Currently unused; reserved for additional features.
		//</summary>*/
		private EventObjectParameter? Convert (string value, EventObjectParameter.ValueType type) {
			switch ( type ) {
			case EventObjectParameter.ValueType.Integer:
			{
				int val;
				if ( int.TryParse(value, out val) ) {
					return new EventObjectParameter( val );
				}
			}
				break;
			case EventObjectParameter.ValueType.Float:
			{
				float val;
				if ( float.TryParse(value, out val) ) {
					return new EventObjectParameter( val );
				}
			}
				break;
			case EventObjectParameter.ValueType.Boolean:
			{
				bool val;
				if ( bool.TryParse(value, out val) ) {
					return new EventObjectParameter( val );
				}
			}
				break;
			default:
				// String and Object both come back as a String parameter holding the raw text.
				return new EventObjectParameter( value );
			}

			return null;
		}
	}

	/// <summary>
	/// Struct to encapsulate the data an event calls with.
	/// </summary>
	public struct EventObjectParameter {
		public enum ValueType {
			Boolean = 0,
			String = 1,
			Integer = 2,
			Float = 3,
			Object = 4
		}

		/// <summary>
		/// Each constructor sets the type tag; setters below only write the field matching that tag
		/// and silently ignore the others.
		/// </summary>
		public EventObjectParameter (bool value) : this() {
			_type = ValueType.Boolean;
			_boolean = value;
		}

		public EventObjectParameter (string value) : this() {
			_type = ValueType.String;
			_string = value;
		}

		public EventObjectParameter (int value) : this() {
			_type = ValueType.Integer;
			_int = value;
		}

		public EventObjectParameter (float value) : this() {
			_type = ValueType.Float;
			_float = value;
		}

		public EventObjectParameter (object value) : this() {
			_type = ValueType.Object;
			_object = value;
		}

		public ValueType Type {
			get {
				return _type;
			}
		}

		public bool Boolean {
			get {
				return _boolean;
			}
			set {
				if ( _type == ValueType.Boolean ) {
					_boolean = value;
				}
			}
		}

		public string String {
			get {
				return _string;
			}
			set {
				if ( _type == ValueType.String ) {
					_string = value;
				}
			}
		}

		public int Integer {
			get {
				return _int;
			}
			set {
				if ( _type == ValueType.Integer ) {
					_int = value;
				}
			}
		}

		public float Float {
			get {
				return _float;
			}
			set {
				if ( _type == ValueType.Float ) {
					_float = value;
				}
			}
		}

		public object Object {
			get {
				return _object;
			}
			set {
				if ( _type == ValueType.Object ) {
					_object = value;
				}
			}
		}

		public override string ToString () {
			switch ( _type ) {
			case ValueType.Boolean: {
				return _boolean.ToString();
			}
			case ValueType.Float: {
				return _float.ToString();
			}
			case ValueType.Integer: {
				return _int.ToString();
			}
			case ValueType.Object: {
				// Throws when the wrapped object is null.
				return _object.ToString();
			}
			default: { // string type
				return _string;
			}
			}
		}

		private ValueType _type;
		private bool _boolean;
		private string _string;
		private int _int;
		private float _float;
		private object _object;
	}

}
