/*
 * Event arguments that carry only a settable Message string.
 */
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : System.EventArgs
    {
        public AdFailedToLoadEventArgs()
        {
        }
        
        public string Message { get; set; }
    }
};
