/*
 * Turns the presenter's results states into report messages for a teacher device. The three
 * page-size properties set 10 rows per page for each report. SetResultsZoneState picks a branch by
 * the state's runtime type, copies each row and its student's details into a DTO, and sends one
 * message. A state of any type not tested below falls through every branch.
 */
namespace garviNo.Desktop.DeviceManagement
{
    using garviNo.Cornerstone.Services.ServiceModel.Starfish;
    using garviNo.Device;
    using garviNo.Device.DeviceMessages;
    using Lightwave.Core;
    using Lightwave.Core.Views;
    using Srs.Core;

    /// <summary>
    /// The teacher device's results pages: each report state is sent to the device as the report message of its kind,
    /// one row for each item of the page (pages of 10). A response grid state has no device message and sends nothing.
    /// </summary>
    public class DeviceResultsZoneView : IResultsZoneView
    {
        private readonly IDeviceTransceiver device;

        public DeviceResultsZoneView(IDeviceTransceiver device)
        {
            this.device = device;
        }

        /// <summary>
        /// Fixed at 10 rows per page, as are the two properties below.
        /// </summary>
        public int StudentPerformanceReportMaxItemsPerPage
        {
            get { return 10; }
        }

        public int PerformanceSummaryReportMaxItemsPerPage
        {
            get { return 10; }
        }

        public int ItemSummaryReportMaxItemsPerPage
        {
            get { return 10; }
        }

        public void SetResultsZoneState(ResultsZoneState state)
        {
            // The branches test the runtime type in order, so a state derived from an earlier type
            // would take that earlier branch.
            if (state is AnswerDistributionState)
            {
                AnswerDistributionReportDeviceMessage msg = new AnswerDistributionReportDeviceMessage();
                // When Data is null the message still goes out, with no rows.
                if (((AnswerDistributionState)state).Data != null)
                {
                    foreach (IAnswerDistribution item in ((AnswerDistributionState)state).Data)
                    {
                        msg.Data.Add(new AnswerDistributionItemDTO { Answer = item.Answer, TotalResponses = item.TotalResponses, IsCorrect = item.IsCorrect });
                    }
                }
                device.SendMessage(msg);
            }
            else if (state is StudentPerformanceState)
            {
                Indexers<StudentPerformanceItem> items = ((StudentPerformanceState)state).StudentPerformanceItems;
                StudentPerformanceReportDeviceMessage msg = new StudentPerformanceReportDeviceMessage();
                // Slots may be null and are skipped, so the message holds only the filled rows, in
                // page order.
                for (int i = 0; i < items.Length; i++)
                {
                    StudentPerformanceItem item = items[i];
                    if (item != null)
                    {
                        ISessionStudent student = item.SessionStudent;
                        // IsCorrect and IsIncorrect are both false for any status other than
                        // Correct or Incorrect. The student's DeviceId travels as SerialNumber.
                        msg.Data.Add(new StudentPerformanceItemDTO
                        {
                            Answer = item.Answer, IsCorrect = item.Status == AnswerStatus.Correct, IsIncorrect = item.Status == AnswerStatus.Incorrect,
                            PadId = student.PadId, FirstName = student.FirstName, LastName = student.LastName, FullName = student.FullName,
                            StudentId = student.StudentId, SerialNumber = student.DeviceId,
                        });
                    }
                }
                device.SendMessage(msg);
            }
            else if (state is PerformanceSummaryState)
            {
                Indexers<PerformanceSummaryItem> items = ((PerformanceSummaryState)state).PerformanceSummaryItems;
                // NumberOfQuestions is sent along with the rows.
                PerformanceSummaryReportDeviceMessage msg = new PerformanceSummaryReportDeviceMessage { NumberOfQuestions = ((PerformanceSummaryState)state).NumberOfQuestions };
                for (int i = 0; i < items.Length; i++)
                {
                    PerformanceSummaryItem item = items[i];
                    if (item != null)
                    {
                        ISessionStudent student = item.SessionStudent;
                        msg.Data.Add(new PerformanceSummaryItemDTO
                        {
                            TotalCorrect = item.TotalCorrect, PadId = student.PadId, FirstName = student.FirstName, LastName = student.LastName,
                            FullName = student.FullName, StudentId = student.StudentId, SerialNumber = student.DeviceId,
                        });
                    }
                }
                device.SendMessage(msg);
            }
            else if (state is ItemSummaryState)
            {
                ItemSummaryState summary = (ItemSummaryState)state;
                // Class size, average text and the empty flag are copied as they are, even when no
                // rows follow.
                ItemSummaryReportDeviceMessage msg = new ItemSummaryReportDeviceMessage { ClassSize = summary.ClassSize, ClassAverageText = summary.ClassAverageText, IsEmpty = summary.IsEmpty };
                for (int i = 0; i < summary.QuestionSummaryItems.Length; i++)
                {
                    QuestionSummaryItem item = summary.QuestionSummaryItems[i];
                    if (item != null)
                    {
                        // The mode becomes two flags: Verbal and Tagged each set one of them, and
                        // any other mode leaves both false.
                        msg.Data.Add(new ItemSummaryItemDTO
                        {
                            QuestionNumber = item.Number, TotalCorrect = item.TotalCorrect, IsStandard = item.IsStandard,
                            IsVerbalQuestion = item.Mode == QuestionMode.Verbal, IsTaggedQuestion = item.Mode == QuestionMode.Tagged,
                        });
                    }
                }
                device.SendMessage(msg);
            }
        }
    }
}
