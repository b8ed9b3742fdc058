/*
 * Message carrying a title, an answer distribution list, the correct answer text and a correct
 * count; it also implements IProtoBufSerialization.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using Srs.Core;

namespace garviNo.Desktop.Messages
{
    public class AnswerDistributionReportMessage: Message, IProtoBufSerialization
    {
        public string Title { get; set; }
        public List<AnswerDistribution> ReportData { get; set; }
        public string CorrectAnswer { get; set; }
        public int TotalCorrect { get; set; }
    }
}
