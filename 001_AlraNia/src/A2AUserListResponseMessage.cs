/*
 * Holds the server's answer to a user-list request: an rsok flag, a msg text and the user entries,
 * which are carried as serialized users inside a users element. requestUserList builds it from the
 * downloaded XML and uses users only when rsOk is true.
 */
namespace AlraNia
{
    #region namespace using
    using System;
    using System.Collections.Generic;
    #endregion

    public class A2AUserListResponseMessage : A2ABaseMessage
    {
        public string message;
        public bool rsOk;
        public string id;
        public List<A2AUserInfo> users;

        public A2AUserListResponseMessage()
        {
            id = getNewId();
        }

        public A2AUserListResponseMessage(string xml)
        {
            if (!String.IsNullOrEmpty(xml))
            {
                // This comparison is case-sensitive, so only lowercase "true" sets rsOk.
                rsOk = GetValue(xml, "rsok").CompareTo("true") == 0;
                message = GetValue(xml, "msg");
                // The users element's content is handed to ProcessUsers, and the result is what
                // requestUserList returns.
                users = ProcessUsers(GetValue(xml, "users"));

                id = base.getPropertyValue(xml, "alrania", "id");
            }
            else
            {
                id = getNewId();
            }
        }

        public override string serialize()
        {
            string res = string.Empty;
            // The type attribute here is "checkResponse".
            res += "<alrania id=\"" + id + "\" type=\"checkResponse\">";
            // Written as lowercase "true"/"false" to match the case-sensitive parse above.
            res += "<rsok>" + (rsOk ? "true" : "false") + "</rsok>";
            res += "<msg><![CDATA[" + message + "]]></msg>";
            // The users are serialized inside CDATA, so their markup travels as text inside the
            // users element.
            res += "<users><![CDATA[" + SerializeUsers(users) + "]]></users>";
            res += "</alrania>";
            return res;
        }
    }

}
