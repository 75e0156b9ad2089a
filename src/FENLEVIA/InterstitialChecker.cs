/*
 * Declares a class whose only member is a constructor with an empty body.
 */
using UnityEngine;
using FENLEVIA.Sdb;

namespace FENLEVIA
{
    public class InterstitialChecker
    {
        public InterstitialChecker()
        {
            
        }
    }
}
