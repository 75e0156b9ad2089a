using UnityEngine;

namespace FENLEVIA.Util
{
    /// <summary>
    /// One instance per type: Instance finds the object in the scene, or makes one when the
    /// scene holds none. A destroyed instance compares equal to null, so it is looked up again.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }
    }
}
