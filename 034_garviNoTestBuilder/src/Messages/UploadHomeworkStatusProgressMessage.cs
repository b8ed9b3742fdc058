/*
 * Progress signal from HomeworkController: StatusCode holds the step being started, which is one
 * of its HWSTATUS_ST1 to HWSTATUS_ST3 constants.
 */
using System;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;

namespace garviNo.TestBuilder.Messages
{
    public class UploadHomeworkStatusProgressMessage : Message
    {
        public Int32 StatusCode;

        public UploadHomeworkStatusProgressMessage(Int32 status)
            : base()
        {
            StatusCode = status;
        }
    }
}
