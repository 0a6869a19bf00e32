using UnityEngine;


namespace Teldelix.Core
{
	/// <summary>
	/// A behaviour of which one instance is shared: the one already in the scene, or else one made
	/// on first use on a new object that survives scene loads.
	/// </summary>
	public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = (T)FindObjectOfType(typeof(T));
					if (_instance == null)
					{
						GameObject singletonObject = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(singletonObject);
						_instance = singletonObject.AddComponent<T>();
					}
				}
				return _instance;
			}
		}
	}
}
