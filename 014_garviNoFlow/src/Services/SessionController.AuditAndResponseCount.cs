/*
 * Reports how many answers a device has given in the current test and passes participant audit
 * start and end messages on to the vPad manager. The audit handlers only forward the device id,
 * plus the question number for a start, without other processing.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Messages;
using FlowDomain;
using FlowDomainDTO;

namespace garviNo.Flow.Services
{
    public partial class SessionController
    {
        #region Types

        public struct AvailableResponse
        {
            public bool NotAviable;
            public string response;
        }

        #endregion

        #region Public Methods

        public int GetNumResponsesFromCurrentTestByDeviceId(string deviceId)
        {
            // With no test statistics for the current session, the count is 0 instead of being
            // looked up.
            if (currentSession.currentTestStats != null)
            {
                return currentSession.currentTestStats.getAnswersByStudent(deviceId);
            }
            else
            {
                return 0;
            }
        }
        #endregion

        #region Messages Handlers

        public void HandleParticipantAuditStartMessage(ParticipantAuditStartMessage msg)
        {
            vPadManager.sendStartAuditMessage(msg.DeviceId, msg.QuestionNumber);
        }

        public void HandleParticipantAuditEndMessage(ParticipantAuditEndMessage msg)
        {
            vPadManager.sendEndAuditMessage(msg.DeviceId);
        }

        #endregion
    }
}
