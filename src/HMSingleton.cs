using UnityEngine;

namespace HM
{
	/// <summary>
	/// Instance is the one live component of T. When there is none, one is made on a new GameObject that is kept
	/// across scene loads. Once the application is quitting it gives null, so teardown code makes no new one.
	/// </summary>
	public class HMSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T _instance;
		static bool _applicationIsQuitting;

		public static T Instance
		{
			get
			{
				if (_applicationIsQuitting)
				{
					return null;
				}
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						_instance = go.AddComponent<T>();
					}
				}
				return _instance;
			}
		}

		protected virtual void OnApplicationQuit()
		{
			_applicationIsQuitting = true;
		}
	}
}
