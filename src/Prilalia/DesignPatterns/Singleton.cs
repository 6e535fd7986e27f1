using UnityEngine;

namespace Prilalia.DesignPatterns
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static bool Quitting { get; private set; }

        /// <summary>
        /// The scene's component of type T, else a new GameObject named after T that holds one.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }

                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }

                return _instance;
            }
        }

        private void OnApplicationQuit()
        {
            // Static and set once, so it stays true for the rest of the quit.
            Quitting = true;
        }
    }
}
