/*
 * Message that carries a lock state for the student device named by MultiUserName. IsLocked true
 * means locked.
 */
using garviNo.Cornerstone.Messaging;

namespace Lightwave.Core
{
    public class StudentDeviceLockMessage : Message
    {
        #region --- Constructor ---

        public StudentDeviceLockMessage() 
        { 
            
        }
        #endregion

        #region --- Properties ---
        
        public string MultiUserName { get; set; }

        public bool IsLocked { get; set; }

        #endregion
    }
}
