using System;
using System.Collections.Generic;
using System.IO;
using garviNo.Cornerstone.Messaging;
using PufferFish.Core.DataModel.Entities;

namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// A message that signals that a student screen should be shared
    /// </summary>
    public class ShareStudentContentDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        /// <summary>
        /// The binary packet body is empty, so StudentDatabaseID, Region and SharedStudents are not
        /// carried by ReadPacket or WritePacket.
        /// </summary>
        public ShareStudentContentDeviceMessage()
        {
        }

        /// <summary>
        /// Gets or sets the ID of the student that is receiving this message
        /// </summary>
        public Guid StudentDatabaseID { get; set; }

        /// <summary>
        /// Gets or sets the region that is being shared
        /// </summary>
        public SharedRegion Region { get; set; }

        /// <summary>
        /// Not set by the constructor, so it is null unless a caller assigns it.
        /// </summary>
        public List<ShareStudentContentInfo> SharedStudents { get; set; }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.ShareStudentContentDeviceMessage; }
        }

        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }

        /// <summary>
        /// One student and region pair within SharedStudents.
        /// </summary>
        public class ShareStudentContentInfo
        {
            public ShareStudentContentInfo()
            {
            }

            public Guid StudentDatabaseId { get; set; }
            public SharedRegion Region { get; set; }
        }

        /// <summary>
        /// Shows only the single student and region, not SharedStudents.
        /// </summary>
        public override string ToString()
        {
            return string.Format("StudentDatabaseID = {0}, Region = {1}", StudentDatabaseID, Region);
        }
    }
}
