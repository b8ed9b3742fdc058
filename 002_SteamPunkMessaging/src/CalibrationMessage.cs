/*
 * Message describing a calibration step, selected by MessageType, with an optional device id and a
 * list of points.
 */
#region Using Directives

using System.Collections.Generic;
using System.Drawing;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class CalibrationMessage : Message
    {
        #region Enums

        /// <summary>
        /// A new message reads StartCalibration, the first member (value 0), until MessageType is
        /// set.
        /// </summary>
        public enum CalibrationMessageType
        {
            StartCalibration,
            CalibrationFinished,
            CalibrationFailed,
            CalibrationReset
        }

        #endregion

        #region Constructors

        #endregion

        #region Accessors

        public CalibrationMessageType MessageType { get; set; }

        /// <summary>
        /// Nullable, so a missing device id reads null rather than 0; CalibrationPoints is not
        /// created here and also reads null until set.
        /// </summary>
        public uint? DeviceId { get; set; }

        public List<Point> CalibrationPoints { get; set; }

        #endregion
    }
}
