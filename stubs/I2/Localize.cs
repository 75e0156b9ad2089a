// Stand-in for I2 Localization's Localize component (I2.Loc.Localize): keeps the term and the secondary (font) term it is given.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string Term { get; set; }
        public string SecondaryTerm { get; set; }

        public void SetTerm(string primary, string secondary)
        {
            Term = primary;
            SecondaryTerm = secondary;
        }
    }
}
