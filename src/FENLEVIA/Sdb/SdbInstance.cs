using UnityEngine;

namespace FENLEVIA.Sdb
{
    /// <summary>
    /// Settings asset of type T, loaded once from Resources/Sdb/&lt;T's name&gt; and kept. A
    /// destroyed asset compares equal to null, so it is loaded again.
    /// </summary>
    public static class SdbInstance<T> where T : ScriptableObject
    {
        static T instance;

        public static T Get()
        {
            if (instance == null)
                instance = Resources.Load<T>("Sdb/" + typeof(T).Name);
            return instance;
        }
    }
}
