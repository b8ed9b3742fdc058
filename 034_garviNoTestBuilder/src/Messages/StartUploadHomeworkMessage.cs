/*
 * HomeworkController handles this message by copying its fields and uploading on a background
 * thread. An empty UrlToConnect, which is the default, selects the controller's built-in server
 * address.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.TestBuilder.Messages
{
    public class StartUploadHomeworkMessage : Message
    {
        public FlowHomework Homework;
        public FlowTestDefinition TestDefinition;
        public string UrlToConnect;

        public StartUploadHomeworkMessage(FlowHomework homework, FlowTestDefinition testDefinition, string urlToConnect="")
        {
            Homework = homework;
            TestDefinition = testDefinition;
            UrlToConnect = urlToConnect;
        }
    }
}
