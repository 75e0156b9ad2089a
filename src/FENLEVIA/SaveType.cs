using System;

namespace FENLEVIA
{
    /// <summary>
    /// Wraps a saved value, so a field missing from an older save reads as null and DefaultCheck
    /// can fill it.
    /// </summary>
    [Serializable]
    public class SaveType<T>
    {
        public T val;

        public SaveType(T val)
        {
            this.val = val;
        }
    }
}
