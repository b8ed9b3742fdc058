/*
 * One post between users, with its XML form as a "post" element in both directions.
 */
using System;
using System.Text;

namespace AlraNia {
    public class A2APostMessage : A2ABaseMessage {
        public string token;
        public string destinationUserId;
        public Boolean isBroadcast;
        public string id;
        public String messageType;
        public String messageContent;
        public string userMessageId;

        /// <summary>
        /// A new post gets a fresh id and a GUID userMessageId, which the receiver's post response
        /// echoes back.
        /// </summary>
        public A2APostMessage() {
            id = getNewId();
            userMessageId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Only an exactly empty string skips parsing and gets a fresh id; any other input is read
        /// field by field.
        /// </summary>
        public A2APostMessage(string xml) {
            if (xml != String.Empty) {
                System.Web.Util.HttpEncoder.Current = System.Web.Util.HttpEncoder.Default;
                id = getPropertyValue(xml, "alrania", "id");
                token = GetValue(xml, "token");
                destinationUserId = GetValue(xml, "duid");
                messageType = GetValue(xml, "mt");
                isBroadcast = GetValue(xml, "ib").CompareTo("true") == 0;
                // Reverses the "#" substitution made in serialize, then URL-decodes the result;
                // HttpEncoder.Current is set to the default encoder first.
                messageContent = System.Web.HttpUtility.UrlDecode(GetValue(xml, "mc").Replace("-----almohadilla------", "#"));
                userMessageId = GetValue(xml, "umid");
            } else {
                id = getNewId();
            }

        }

        public override string serialize() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<alrania id=\"{0}\" type=\"post\">", id);
            sb.AppendFormat("<token><![CDATA[{0}]]></token>", token);
            sb.AppendFormat("<duid><![CDATA[{0}]]></duid>", destinationUserId);
            sb.AppendFormat("<mt><![CDATA[{0}]]></mt>", messageType);
            sb.AppendFormat("<ib>{0}</ib>", (isBroadcast ? "true" : "false"));
            // Each "#" in the content is written as a fixed replacement text, so the content
            // cannot start a new frame when ProcessMessage scans for "#".
            sb.AppendFormat("<mc><![CDATA[{0}]]></mc>", messageContent.Replace("#", "-----almohadilla------"));
            sb.AppendFormat("<umid><![CDATA[{0}]]></umid>", userMessageId);

            sb.AppendFormat("</alrania>");

            return sb.ToString();
        }
    }
}
