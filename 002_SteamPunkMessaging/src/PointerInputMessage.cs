/*
 * Message carrying one pointer sample: device id, coordinates, button states, a precision
 * threshold, a multi-user region and a priority, with a readable ToString.
 */
#region Using Directives

using Lightwave.Core;
using garviNo.Cornerstone.Messaging;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    public class PointerInputMessage : Message
    {
        #region Constructors

        /// <summary>
        /// Defaults: every user may write in the region and the precision threshold is 4;
        /// everything else starts at zero or false.
        /// </summary>
        public PointerInputMessage()
        {
            MultiUserRegion = MultiUserRegion.AllUsersCanWrite;
            PrecisionThreshold = 4;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Static, so the display size is one value shared by every instance in the process rather
        /// than part of each message.
        /// </summary>
        public static int DisplayWidth { get; set; }

        public static int DisplayHeight { get; set; }

        public uint DeviceId { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public bool IsLeftButtonDown { get; set; }

        public bool IsRightButtonDown { get; set; }

        public int PrecisionThreshold { get; set; }

        public MultiUserRegion MultiUserRegion { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {
            // Includes the position, buttons, device and priority, but not PrecisionThreshold or
            // MultiUserRegion.
            return "PointerInputMessage (" + X + "," + Y + ") " +
                   "LeftDown = " + IsLeftButtonDown + " RightDown = " + IsRightButtonDown +
                   " DeviceId = " + DeviceId + " MultiUserPriority = " + MultiUserPriority;
        }

        public int MultiUserPriority { get; set; }

        #endregion
    }
}
