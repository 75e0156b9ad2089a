/*
 * Wraps a List, or a Dictionary split into parallel key and value lists, in a form Unity can
 * serialize, for example for JsonUtility. The dictionary form rebuilds itself in
 * OnAfterDeserialize.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class Serialization<T>
{
    [SerializeField]
    // UnityEditor를 통해 List의 속성값을 직접 변경시 해당 직렬화 클래스를 통해서 가져와야한다
    private List<T> target;
    // 직렬화된 List를 반환함
    public List<T> ToList() { return target; }
    public Serialization(List<T> target)
    {
        // Stores the caller's list reference, so ToList returns that same list.
        this.target = target;
    }
}

[System.Serializable]
public class Serialization<TKey, TValue> : ISerializationCallbackReceiver
{
    [SerializeField]
    private List<TKey> keys;
    [SerializeField]
    private List<TValue> values;

    /// <summary>
    /// Not serialized; it is rebuilt from keys and values after deserializing.
    /// </summary>
    private Dictionary<TKey,TValue> target;

    public Serialization(Dictionary<TKey, TValue> target)
    {
        this.target = target;
    }
    // 직렬화되어있던 class에 저장된 Dictionary를 반환한다
    public Dictionary<TKey, TValue> ToDictionary() { return target; }

    public void OnBeforeSerialize()
    {
        // Both lists are read from the same dictionary, so keys[i] pairs with values[i].
        keys = new List<TKey>(target.Keys);
        values = new List<TValue>(target.Values);
    }

    public void OnAfterDeserialize()
    {
        // If the lists differ in length, the extra entries are dropped. A duplicate key makes Add
        // throw ArgumentException.
        int count = System.Math.Min(keys.Count, values.Count);
        target = new Dictionary<TKey, TValue>(count);
        for (var i = 0; i < count; ++i)
        {
            target.Add(keys[i], values[i]);
        }
    }
}
