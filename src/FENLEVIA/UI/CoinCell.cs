using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class CoinCell : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
        
        }
    
        // Update is called once per frame
        void Update()
        {
        
        }
    }
}
