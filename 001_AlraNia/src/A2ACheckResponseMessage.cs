/*
 * Carries the reply to a poll: a success flag, a text message, the highest acknowledged id,
 * pending message records and user records. serialize nests the serialized lists inside items and
 * users elements, and the xml constructor pulls them out and parses them with ProcessItems and
 * ProcessUsers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using garviNo.Cornerstone.Utility;

namespace AlraNia
{
    public class A2ACheckResponseMessage : A2ABaseMessage
    {
        public string maxAck;
        public string message;
        public bool rsOk;
        public string id;
        public List<A2AMessageInfo> items;
        public List<A2AUserInfo> users;

        /// <summary>
        /// The lists stay null here, and the serializers treat null as an empty list.
        /// </summary>
        public A2ACheckResponseMessage()
        {
            id = getNewId();
        }

        public A2ACheckResponseMessage(string xml)
        {
            if (!String.IsNullOrEmpty(xml))
            {
                rsOk = GetValue(xml, "rsok").CompareTo("true") == 0;
                message = GetValue(xml, "msg");
                maxAck = GetValue(xml, "mack");
                // GetValue strips only the 9 leading and 3 trailing characters of the outer CDATA
                // wrapper, so the CDATA sections inside each message element survive for
                // ProcessItems.
                items = ProcessItems(GetValue(xml, "items"));
                users = ProcessUsers(GetValue(xml, "users"));
                id = getPropertyValue(xml, "alrania", "id");
            }
            else
            {
                id = getNewId();
            }
        }

        public override string serialize()
        {
            StringBuilder xmlItems = new StringBuilder();

            xmlItems.AppendFormat("<alrania id=\"{0}\" type=\"checkResponse\">", id);
            xmlItems.AppendFormat("<msg><![CDATA[{0}]]></msg>", message);
            xmlItems.AppendFormat("<mack>{0}</mack>", maxAck);
            xmlItems.AppendFormat("<rsok>{0}</rsok>", rsOk == false ? "false" : "true");

            xmlItems.AppendFormat("<items><![CDATA[{0}]]></items>", this.SerializeItems(items));
            xmlItems.AppendFormat("<users><![CDATA[{0}]]></users>", SerializeUsers(users));
            xmlItems.AppendFormat("</alrania>");

            return xmlItems.ToString();
        }
    }
}
