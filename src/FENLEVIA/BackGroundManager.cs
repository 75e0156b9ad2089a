/*
 * Keeps an inspector-assigned reference to the title scene's objects.
 */
using UnityEngine;

namespace FENLEVIA
{
    public class BackGroundManager : MonoBehaviour
    {
        [SerializeField] GameObject titleObjects;
        
        public void UpdateBG(SceneType sceneType)
        {
            
        }
    }
}
