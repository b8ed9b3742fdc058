/*
 * Carries the reply to a connect request: a success flag, an endpoint, a token and a message, as
 * one alrania element of type connectResponse.
 */
using System;

namespace AlraNia
{
    public class A2AConnectResponseMessage : A2ABaseMessage
    {
        public string id;
        public string rsOk;
        public string message;
        public string endpoint;
        public string token;

        public A2AConnectResponseMessage()
        {
            id = getNewId();
        }

        public A2AConnectResponseMessage(string xml)
        {
            if (!String.IsNullOrEmpty(xml))
            {
                // rsOk is kept as text and normalised. Any casing of true, such as TRUE, becomes
                // "true", and anything else becomes "false".
                rsOk = GetValue(xml, "rsok").ToLower().CompareTo("true") == 0 ? "true" : "false";
                message = GetValue(xml, "msg");
                endpoint = GetValue(xml, "ep");
                // GetValue matches by prefix, so this relies on no earlier element having a name
                // that starts with t. In the written order rsok, ep, t, msg, none does.
                token = GetValue(xml, "t");
                id = getPropertyValue(xml, "alrania", "id");
            }
            else
            {
                id = getNewId();
            }
        }

        public override string serialize()
        {
            string xmlItems = String.Empty;

            xmlItems = "<alrania id=\"" + id + "\" type=\"connectResponse\">";
            xmlItems += "<rsok>" + rsOk + "</rsok>";
            xmlItems += "<ep><![CDATA[" + endpoint + "]]></ep>";
            xmlItems += "<t><![CDATA[" + token + "]]></t>";
            xmlItems += "<msg><![CDATA[" + message + "]]></msg>";
            xmlItems += "</alrania>";

            return xmlItems;
        }
    }
}
