/*
 * Message that carries a zoom state for the student device named by MultiUserName. IsZoomed true
 * means zoomed.
 */
using garviNo.Cornerstone.Messaging;

namespace Lightwave.Core
{
    public class StudentDeviceZoomMessage : Message
    {
        #region --- Constructor ---

        public StudentDeviceZoomMessage() 
        { 
            
        }
        #endregion

        #region --- Properties ---
        
        public string MultiUserName { get; set; }

        public bool IsZoomed { get; set; }

        #endregion
    }
}
