/*
 * Builds the request that requestUserList sends: an alrania element of type "userList" that
 * carries only the session token in CDATA. The string constructor reads the token and id back, and
 * a null or empty input gives a fresh id.
 */
namespace AlraNia
{
    #region namespace using
    using System;
    #endregion

    public class A2AUserListMessage : A2ABaseMessage
    {
        public string token;
        public string id;

        public A2AUserListMessage()
        {
            id = getNewId();
        }

        public A2AUserListMessage(string xml)
        {
            if (!String.IsNullOrEmpty(xml))
            {
                token = GetValue(xml, "token");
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
            // The id comes from getNewId, or from the parsed XML when the string constructor was
            // used.
            res += "<alrania id=\"" + id + "\" type=\"userList\" >";
            res += "<token><![CDATA[" + token + "]]></token>";
            res += "</alrania>";
            return res;
        }
    }
}
