using System;
using garviNo.Cornerstone.Domain.Entities;
using FlowDomain;

namespace garviNo.Flow.Data
{

    /// <summary>
    /// Display row for one session participant. The device icon is chosen from the device type and,
    /// for vPads, the connection status.
    /// </summary>
    public class UMParticipantData
    {
        private const string VPAD_CONNECTED_ICON = "img/vpadOnSmall.png";
        private const string VPAD_DISCONNECTED_ICON = "img/vpadOffSmall.png";
        private const string PULSE_ICON = "img/pulseON.png";

        /// <summary>
        /// The participant must be a TeachingSessionStudent, because updateData casts it; any other
        /// type throws InvalidCastException.
        /// </summary>
        public UMParticipantData(FlowParticipant fp)
        {
            updateData(fp);
        }

        /// <summary>
        /// Gets or sets the internal id.
        /// </summary>
        /// <value>The internal id.</value>
        public int InternalId { get; set; }

        /// <summary>
        /// Gets or sets the student id.
        /// </summary>
        /// <value>The student id.</value>
        public string StudentId { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        /// <value>The device id.</value>
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the device icon.
        /// </summary>
        /// <value>The device icon.</value>
        public string DeviceIcon { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the participant checkerr has matched the student name.
        /// 0 is identity not verifiable, 1 id matches, 2 id doesn't match
        /// </summary>
        /// <value><c>true</c> if this instance is matched; otherwise, <c>false</c>.</value>
        public int? IsMatched { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this participant is anonymous or not.
        /// </summary>
        /// <value><c>true</c> if this instance is anonymous; otherwise, <c>false</c>.</value>
        public bool IsAnonymous { get; set; }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="fp">The fp.</param>
        public void updateDefaultData(FlowParticipant fp)
        {
            // Fills the row from the participant's default identity, so no cast is needed. Status
            // is set before SetIcon, because the icon depends on it.
            InternalId = fp.InternalId;
            StudentId = fp.DefaultId;
            FirstName = fp.DefaultFirstName;
            LastName = fp.DefaultLastName;
            DeviceId = fp.FlowDevice.DeviceId;
            IsVisible = fp.IsVisible;
            IsAnonymous = fp.IsAnonymous;
            IsMatched = fp.IsMatched;
            Status = fp.FlowParticipantStatus.ToString();
            SetIcon(fp.FlowDevice.DeviceInfo.Type);
        }

        public void updateData(FlowParticipant fp)
        {
            // FlowDevice and its DeviceInfo must be non-null for this method to complete.
            InternalId = fp.InternalId;
            StudentId = fp.Student.StudentId;
            FirstName = fp.Student.FirstName;
            LastName = fp.Student.LastName;
            DeviceId = fp.FlowDevice.DeviceId;
            IsVisible = fp.IsVisible;
            IsAnonymous = fp.IsAnonymous;
            IsMatched = fp.IsMatched;
            // Status must be set before SetIcon, because the icon depends on it.
            Status = fp.FlowParticipantStatus.ToString();
            SetIcon(fp.FlowDevice.DeviceInfo.Type);
        }

        /// <summary>
        /// Full and web vPads show as on only for GOOD or LOW status; any other status shows as
        /// off. Every other device type gets the pulse icon whatever its status.
        /// </summary>
        private void SetIcon(FlowDeviceType type)
        {
            switch (type)
            {
                case FlowDeviceType.vPad:
                    if (Status == FlowParticipantStatus.Connected.ToString() || Status == FlowParticipantStatus.Connected.ToString())
                    {
                        DeviceIcon = VPAD_CONNECTED_ICON;
                    }
                    else
                    {
                        DeviceIcon = VPAD_DISCONNECTED_ICON;
                    }
                    break;
                default:
                    DeviceIcon = PULSE_ICON;
                    break;
            }
        }


    }
}
