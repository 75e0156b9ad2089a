using System;
using UnityEngine;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// One shape of the settings. rotateCnt is how many quarter turns give distinct shapes,
    /// frequency its weight in the draw, requireLine the cleared lines that unlock it (0: from the
    /// start).
    /// </summary>
    [Serializable]
    public class ShapeData
    {
        public int shapeId;
        public ArrayLayout shapeArr;
        public int rotateCnt;
        public float frequency;
        public int requireLine;
    }

    // Every shape, loaded from Resources/Sdb/ShapeArray. shapes[i].shapeId is i: ids index it.
    public class ShapeArray : ScriptableObject
    {
        public ShapeData[] shapes;
    }
}
