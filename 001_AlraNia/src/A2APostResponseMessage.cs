/*
 * Reply that processPostMessage sends for each post it receives, carrying rsOk, a text and the
 * post's userMessageId in a "postResponse" element. ProcessMessage has no branch for this type, so
 * such frames arrive through Datain.
 */
using System;
using System.Text;

namespace AlraNia {
    public class A2APostResponseMessage : A2ABaseMessage {
        public string message;
        public Boolean rsOk;
        public String id;
        public String userMessageId;

        public A2APostResponseMessage() {
            id = getNewId();
        }

        /// <summary>
        /// A null or empty xml yields only a fresh id.
        /// </summary>
        public A2APostResponseMessage(string xml) {
            if (!string.IsNullOrEmpty(xml)) {
                // rsOk is set only when the rsok text reads exactly "true".
                rsOk = GetValue(xml, "rsok").CompareTo("true") == 0;
                message = GetValue(xml, "msg");
                userMessageId = GetValue(xml, "umid");
                id = getPropertyValue(xml, "alrania", "id");
            } else {
                id = getNewId();
            }
        }

        public override string serialize() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<alrania id=\"{0}\" type=\"postResponse\">", id);

            sb.AppendFormat("<rsok>{0}</rsok>", (rsOk ? "true" : "false"));
            sb.AppendFormat("<msg><![CDATA[{0}]]></msg>", message);
            sb.AppendFormat("<umid>{0}</umid>", userMessageId);

            sb.AppendFormat("</alrania>");

            return sb.ToString();
        }
    }
}
