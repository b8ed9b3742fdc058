/*
 * Message that carries a visibility state for the student device named by MultiUserName. IsVisible
 * true means shown.
 */
using garviNo.Cornerstone.Messaging;

namespace Lightwave.Core
{
    public class StudentDeviceVisibleMessage : Message
    {
        #region --- Constructor ---

        public StudentDeviceVisibleMessage() 
        { 
            
        }
        #endregion

        #region --- Properties ---
        
        public string MultiUserName { get; set; }

        public bool IsVisible { get; set; }

        #endregion
    }
}
