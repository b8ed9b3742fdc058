/*
 * Describes one user, both in the connect request and in the user lists and user events that come
 * back from the server. serialize writes a user element whose uid, ut, ucm and ust tags match what
 * the XML constructor reads back.
 */
namespace AlraNia
{
    #region namespace using
    using System;
    #endregion

    public class A2AUserInfo
    {
        #region constants

        /// <summary>
        /// These fields are static and not readonly, so any code can reassign them.
        /// </summary>
        public static string USER_JOINING = "join";
        public static string USER_STAYING = "stay";
        public static string USER_LEAVING = "leave";
        #endregion
        #region members

        public string userId = string.Empty;
        public string userCommonName = string.Empty;
        public string userType = string.Empty;
        public string userStatus;
        public string currentEndPoint;
        #endregion

        #region constructors

        public A2AUserInfo()
        {

        }

        public A2AUserInfo(string xml)
        {
            // Only string.Empty skips parsing; the fields then keep their defaults of empty id,
            // type and name and a null status.
            if (xml != string.Empty)
            {
                userId = A2ABaseMessage.GetValue(xml, "uid");
                userType = A2ABaseMessage.GetValue(xml, "ut");
                userCommonName = A2ABaseMessage.GetValue(xml, "ucm");
                userStatus = A2ABaseMessage.GetValue(xml, "ust");
            }
        }
        #endregion

        public string serialize()
        {
            String res = string.Empty;
            res += "<user>";
            res += "<uid><![CDATA[" + userId + "]]></uid>";
            res += "<ut><![CDATA[" + userType + "]]></ut>";
            res += "<ucm><![CDATA[" + userCommonName + "]]></ucm>";
            // Unlike the other fields, the status is written without CDATA, so it must not contain
            // '<' or '&'.
            res += "<ust>" + userStatus + "</ust>";
            res += "</user>";
            return res;
        }
    }
}
