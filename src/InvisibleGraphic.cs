/*
 * A UI Graphic whose mesh is always cleared, so it renders no geometry.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvisibleGraphic : Graphic
{
    protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
}
