using UnityEngine;

namespace Prilalia.DesignPatterns
{
    public abstract class Singleton : MonoBehaviour
    {
        public static bool Quitting { get; private set; }

        private void OnApplicationQuit()
        {
            // Static and set once, so it stays true for the rest of the quit.
            Quitting = true;
        }
    }
}
