using System;

namespace FENLEVIA
{
    /// <summary>
    /// A shape's cells as rows of flags, the form the settings store: rows[y].row[x], width by
    /// height.
    /// </summary>
    [Serializable]
    public class ArrayLayout
    {
        [Serializable]
        public struct rowData
        {
            public bool[] row;
        }

        public rowData[] rows;
        public int width;
        public int height;
    }
}
