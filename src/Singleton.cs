using UnityEngine;

namespace ca.HenrySoftware.CoverFlow {
    /// <summary>
    /// Instance is the level's T, looked up on first use and again once that one is destroyed.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
        private static T s_Instance;

        public static T Instance {
            get {
                if (s_Instance == null) {
                    s_Instance = FindObjectOfType<T>();
                }
                return s_Instance;
            }
        }
    }
}
