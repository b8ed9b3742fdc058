/*
 * Reply to a bulk post, carrying a success flag, a message text and the echoed userMessageId in a
 * "postBulkResponse" element.
 */
using System;
using System.Text;

namespace AlraNia
{
    public class A2APostBulkResponseMessage : A2ABaseMessage
    {
        public String id;
        public string message;
        public bool rsOk;
        public string userMessageId;

        public A2APostBulkResponseMessage()
        {
            id = getNewId();
        }

        /// <summary>
        /// A null or empty xml yields a response with only a fresh id; the other fields keep their
        /// defaults.
        /// </summary>
        public A2APostBulkResponseMessage(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                // rsOk is true only when the rsok text is exactly "true"; any other text,
                // including a different case, gives false.
                rsOk = GetValue(xml, "rsok").CompareTo("true") == 0;
                message = GetValue(xml, "msg");
                userMessageId = GetValue(xml, "umid");
                id = getPropertyValue(xml, "alrania", "id");
            }
            else
            {
                id = getNewId();
            }
        }

        public override string serialize()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<alrania id=\"{0}\" type=\"postBulkResponse\">", id);
            sb.AppendFormat("<rsok>{0}</rsok>", (rsOk ? "true" : "false"));
            sb.AppendFormat("<msg><![CDATA[{0}]]></msg>", message);
            sb.AppendFormat("<umid>{0}</umid>", userMessageId);
            sb.AppendFormat("</alrania>");

            return sb.ToString();
        }
    }
}
