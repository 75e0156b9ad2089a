// Stand-in for the UiParticles component (UiParticles.UiParticles) that draws a particle system in the UI: keeps its material.
using UnityEngine;

namespace UiParticles
{
    public class UiParticles : MonoBehaviour
    {
        public Material material { get; set; }
    }
}
