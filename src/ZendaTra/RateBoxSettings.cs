/*
 * Holds one flag, UseIOSReview, which the constructor sets to false.
 */
using UnityEngine;
namespace ZendaTra
{
    public class RateBoxSettings
    {
        public RateBoxSettings()
        {
            UseIOSReview = false;
        }
        public bool UseIOSReview { get; set; }
    }
}
