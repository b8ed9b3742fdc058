/*
 * Message that assigns the device identified by DeviceId to a multi-user region under a display
 * name.
 */
using garviNo.Cornerstone.Messaging;
using System;

namespace Lightwave.Core
{
    public class StudentDeviceAssignmentMessage : Message
    {
        #region --- Constructor ---

        public StudentDeviceAssignmentMessage() 
        { 
            
        }
        #endregion

        #region --- Properties ---
        
        public uint DeviceId { get; set; }

        public MultiUserRegion AssignedRegion { get; set; }

        public String AssignedName { get; set; }

        #endregion
    }
}
