/*
 * Carries a join request naming the service, the session and the joining user's type, id and
 * display name, as one alrania element of type connect. The xml constructor reads those fields
 * back into a new A2AUserInfo.
 */
using System;

namespace AlraNia
{
    public class A2AConnectMessage : A2ABaseMessage
    {
        public string sessionId;
        public A2AUserInfo userInfo;
        public string serviceId;
        public string id;

        public A2AConnectMessage()
        {
            id = getNewId();
        }

        public A2AConnectMessage(string xml)
        {
            if (!String.IsNullOrEmpty(xml))
            {
                // userInfo is built only when text is given. From empty text or the default
                // constructor it stays null until serialize fills in an empty one.
                userInfo = new A2AUserInfo();

                serviceId = GetValue(xml, "srid");
                sessionId = GetValue(xml, "ssid");
                userInfo.userCommonName = GetValue(xml, "ucm");
                userInfo.userId = GetValue(xml, "uid");
                userInfo.userType = GetValue(xml, "ut");
                // The id comes from the alrania attribute, so unlike the empty-text path no new id
                // is drawn from the counter.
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

            if (userInfo == null)
            {
                userInfo = new A2AUserInfo();
            }

            xmlItems = "<alrania id=\""+id+"\" type=\"connect\">";
            xmlItems += "<srid><![CDATA[" + serviceId + "]]></srid>";
            xmlItems += "<ssid><![CDATA[" + sessionId + "]]></ssid>";
            // The ut element is closed with its own tag name; GetValue finds the closing tag
            // of ut by prefix search for "</ut".
            xmlItems += "<ut><![CDATA[" + userInfo.userType + "]]></ut>";
            xmlItems += "<uid><![CDATA[" + userInfo.userId + "]]></uid>";
            xmlItems += "<ucm><![CDATA[" + userInfo.userCommonName + "]]></ucm>";
            xmlItems += "</alrania>";

            return xmlItems;
        }
    }
}
