/*
 * Carries a client's poll request: a session token, the id of the last acknowledged message and a
 * ping flag. It is written as one alrania element of type check and read back from that text.
 */
using System;
using System.Web;
using garviNo.Cornerstone.Utility;

namespace AlraNia
{
    public class A2ACheckMessage : A2ABaseMessage
    {
        public string token;
        public string lastAckMessageId;
        public bool doPing = false;
        public string id;

        public A2ACheckMessage()
        {
            id = getNewId();
        }

        public A2ACheckMessage(string xml)
        {
            if (!String.IsNullOrEmpty(xml))
            {
                // Token and ack are element values, so GetValue strips their CDATA wrapping.
                // doPing is true only when the ping attribute is exactly "true".
                token = GetValue(xml, "token");
                lastAckMessageId = GetValue(xml, "ack");
                id = getPropertyValue(xml, "alrania", "id");
                doPing = getPropertyValue(xml, "alrania", "ping").CompareTo("true") == 0;
            }
            else
            {
                id = getNewId();
            }
        }

        public override string serialize()
        {
            string xmlItems = String.Empty;

            // The ping attribute must stay inside the alrania tag because the reader looks it up
            // with getPropertyValue.
            xmlItems = "<alrania id=\"" + id + "\" type=\"check\" ping=\"" + ((doPing == false) ? "false" : "true") + "\">";
            xmlItems += "<token><![CDATA[" + token + "]]></token>";
            xmlItems += "<ack><![CDATA[" + lastAckMessageId + "]]></ack>";
            xmlItems += "</alrania>";

            return xmlItems;
        }
    }
}
