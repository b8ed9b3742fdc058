/*
 * Holds the final result of a homework upload, as published by HomeworkController. On success
 * StatusCode is 0 and CustomMessage holds the homework id. On failure StatusCode is 1 and
 * CustomMessage holds the server status text. After a stop, StatusCode is -1.
 */
using System;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;

namespace garviNo.TestBuilder.Messages
{
    public class UploadHomeworkProcessResponseMessage : Message
    {
        public Int32 StatusCode;
        public Int32 MessageCode;
        public String CustomMessage;

        public UploadHomeworkProcessResponseMessage(Int32 statusCode, Int32 messageCode, String customMessage) 
            : base()
        {
            StatusCode = statusCode;
            MessageCode = messageCode;
            CustomMessage = customMessage;
        }
    }
}
