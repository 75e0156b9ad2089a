/*
 * Maps each EffectType to the prefab that EffectManager builds a pool from, as a concrete type the
 * inspector can hold.
 */
using UnityEngine;

namespace FENLEVIA
{
    [System.Serializable]
    public class EffectDictionary : SerializableDictionary<EffectType, EffectBase> { }
}
