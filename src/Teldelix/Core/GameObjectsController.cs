using UnityEngine;

namespace Teldelix.Core {
    /// <summary>
    /// Base class for GameObject management; this class encapsulates the Unity3D Transform that contains a series of GameObjects and manages their state
    /// in a number of ways.
    /// </summary>
    /// <remarks>
    /// This class assumes that keeping child GameObjects disabled or in an unspawned state until needed is a best practice for performance purposes.
    /// The state of the controller is based on its own transform; it token a Boolean argument that toggled between its children active states based on its 
    /// own state(enabled/disabled)
    /// </remarks>
	public abstract class GameObjectsController : BaseBehaviour {
        /// <summary>
        /// Boolean flag to determine behavior of child GameObject states when toggling the widget's enable / disabled state.
        /// </summary>
        [SerializeField]
        private bool _startEnabled = true;

        /// <summary>
        /// Flag to determine whether the GameObject children have been enabled or not.
        /// </summary>
		private bool _isEnabled;
		
        /// <summary>
        /// Gets the enabled/disabled state of the GameObject children; setting it enables
        /// or disables each child GameObject of the cached Transform.
        /// </summary>
		public bool IsEnabled {
			get { return _isEnabled; }
			set {
				// Every direct child is toggled, including any activated by other code;
				// grandchildren keep their own state.
				_isEnabled = value;
				int count = CachedTransform.childCount;
				for ( int i = 0; i < count; i++ ) {
					CachedTransform.GetChild(i).gameObject.SetActive(_isEnabled);
				}
			}
		}

        /// <summary>
        /// Sets the initial state of the GameObject; see the _startEnabled field above.
        /// </summary>
		protected override void OnBehaviourAwake() {
            // Applies the serialized start state on awake.
            IsEnabled = _startEnabled;
		}
	}
}
