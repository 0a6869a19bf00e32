using System;
using UnityEngine;

namespace Teldelix.Core
{
    /// <summary>
    /// Abstract definition of a behaviour class
    /// </summary>
    public abstract class BaseBehaviour : MonoBehaviour
    {
        //======================================================================
        // Ivars
        //======================================================================
        /// <summary>
        /// References to share between classes
        /// </summary>
        /// <value>The cached transform.</value>
        protected Transform _cachedTransform;

        //======================================================================
        // Accessor Properties
        //======================================================================
        /// <summary>
        /// Gets the cached transform.
        /// </summary>
        /// <value>The cached transform.</value>
        public Transform CachedTransform
        {
            get { return _cachedTransform; }
        }

        //======================================================================
        // Prefab helper methods
        //======================================================================
        /// <summary>
        /// Locates the first component by the specified type of component in the passed in parent, or its parents.
        /// </summary>
        /// <returns>The first component in the object's hierarchy of parents.</returns>
        /// <param name="startObject">Start transform.</param>
        public static TComponent FindFirstComponentInParents<TComponent>(GameObject startObject) where TComponent : Component
        {
            if (startObject == null)
                return null;

            // The start object itself is checked before its parents.
            TComponent component = startObject.GetComponent<TComponent>();

            // if the component is found on the start object, return that object
            if (component != null)
                return component;

            // Get the object's parent
            Transform parent = startObject.transform.parent;

            // iterate up through the parents looking for the component
            while (parent != null && component == null)
            {
                component = parent.gameObject.GetComponent<TComponent>();
                parent = parent.parent;
            }

            return component;
        }

        /// <summary>
        /// Creates a child object with the specified name
        /// </summary>
        /// <returns>The child.</returns>
        /// <param name="name">Name.</param>
        /// <param name="components">Components.</param>
        public GameObject CreateChildObject(string name, params Type[] components)
        {
            if (String.IsNullOrEmpty(name) == true)
                name = "New Object";

            GameObject child = new GameObject(name, components);
            Transform childTransform = child.transform;
            // Throws a null reference if called before Awake set the cached transform.
            childTransform.parent = _cachedTransform;

            return child;
        }

        /// <summary>
        /// Creates the child object based on the name and source object
        /// </summary>
        /// <returns>The child.</returns>
        /// <param name="name">Name.</param>
        /// <param name="source">Source.</param>
        public GameObject CreateChildObject(string name, GameObject source)
        {
            if (source == null)
                return null;

            if (String.IsNullOrEmpty(name) == true)
                name = source.name;

            // The cast yields null when source is not a GameObject.
            GameObject child = UnityEngine.Object.Instantiate(source) as GameObject;
            child.name = name;
            // Assigning parent keeps world position, so the child's local values depend on this
            // object's transform.
            child.transform.parent = _cachedTransform;

            return child;
        }

        /// <summary>
        /// Creates a child object based on the name and source object. I
        /// Immediatel resets the position, rotation and scale of the child
        /// </summary>
        /// <returns>The child object.</returns>
        /// <param name="name">Name.</param>
        /// <param name="source">Source.</param>
        /// <param name="resetPosition">If set to <c>true</c> reset position.</param>
        /// <param name="resetRotation">If set to <c>true</c> reset rotation.</param>
        /// <param name="resetScale">If set to <c>true</c> reset scale.</param>
        public GameObject CreateChildObject(string name, GameObject source, bool resetPosition, bool resetRotation, bool resetScale)
        {
            if (source == null)
                return null;

            if (String.IsNullOrEmpty(name) == true)
                name = source.name;

            // creat and parent child object
            GameObject child = UnityEngine.Object.Instantiate(source) as GameObject;
            child.name = name;
            Transform childTransform = child.transform;
            childTransform.parent = _cachedTransform;

            // reset child
            if (resetPosition == true)
                childTransform.localPosition = Vector3.zero;
            if (resetRotation == true)
                childTransform.localRotation = Quaternion.identity;
            if (resetScale == true)
                childTransform.localScale = Vector3.one;

            return child;
        }

        /// <summary>
        /// Creates a child object with the specified name and component
        /// </summary>
        /// <returns>The child object.</returns>
        /// <param name="name">Name.</param>
        /// <typeparam name="TBehaviour">The 1st type parameter.</typeparam>
        public TBehaviour CreateChildObject<TBehaviour>(string name) where TBehaviour : MonoBehaviour
        {
            if (String.IsNullOrEmpty(name) == true)
                name = "New Object";

            GameObject child = new GameObject(name);
            Transform childTransform = child.transform;
            childTransform.parent = _cachedTransform;
            // Resets world position and rotation, unlike the overload above which resets local
            // values.
            childTransform.position = Vector3.zero;
            childTransform.rotation = Quaternion.identity;
            childTransform.localScale = Vector3.one;

            return child.AddComponent<TBehaviour>();
        }

        /// <summary>
        /// Creates a child object with the specified name and MonoBehaviour type
        /// </summary>
        /// <returns>The child object.</returns>
        /// <param name="name">Name.</param>
        /// <param name="source">Source.</param>
        /// <typeparam name="TBehaviour">The 1st type parameter.</typeparam>
        public TBehaviour CreateChildObject<TBehaviour>(string name, TBehaviour source) where TBehaviour : MonoBehaviour
        {
            if (source == null)
                return null;

            if (String.IsNullOrEmpty(name) == true)
                name = source.name;

            TBehaviour child = UnityEngine.Object.Instantiate(source) as TBehaviour;
            child.name = name;
            child.transform.parent = _cachedTransform;

            return child;
        }

        //======================================================================
        // Behaviour Methods
        //======================================================================
        /// <summary>
        /// Called on Awake
        /// </summary>
        protected virtual void OnBehaviourAwake()
        {
        }

        /// <summary>
        /// Called when Start
        /// </summary>
        protected virtual void OnBehaviourStart()
        {
        }

        /// <summary>
        /// Called on destroy
        /// </summary>
        protected virtual void OnBehaviourDestroy()
        {
        }

        //======================================================================
        // MonoBehaviour Methods
        //======================================================================
        /// <summary>
        /// Sets up ivars and calls OnBehaviourAwake for the derived classes to override
        /// </summary>
        private void Awake()
        {
            // Cached here so derived classes can use CachedTransform from OnBehaviourAwake onward.
            _cachedTransform = base.transform;
            OnBehaviourAwake();
        }

        /// <summary>
        /// Calls OnBehaviourStart() for the derived classes to overrides
        /// </summary>
        private void Start()
        {
            OnBehaviourStart();
        }

        /// <summary>
        /// Called on destroy
        /// </summary>
        private void OnDestroy()
        {
            OnBehaviourDestroy();
        }
    }
}
