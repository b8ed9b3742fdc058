/*
 * Holds one participant's row in session results as plain settable strings for identity, device,
 * grade and total grade, plus a read-only flag. These auto-properties don't call SetProperty, so
 * assigning them after binding raises no change notification.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.Flow.ViewModels;
using garviNo.Cornerstone.Domain.Entities;
using FlowDomain;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using Spinnaker.Core;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace garviNo.Flow.ViewModels
{
    public class SessionResultsSessionParticipantViewModel : ViewModel
    {
        public SessionResultsSessionParticipantViewModel() { }

        public string StudentId { get; set; }

        public string FirstName { get; set; }
        
        public string LastName { get; set; }

        public string DeviceId { get; set; }
            
        public string Grade { get; set; }

        public string TotalGrade { get; set; }

        public bool ReadOnly { get; set; }
    }
}
