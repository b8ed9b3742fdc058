/*
 * Builds the XML request that updateSessionState posts: an alrania root element with an id
 * attribute and CDATA children for token, service, state and session. The string constructor reads
 * the same fields back.
 */
namespace AlraNia
{
    #region namespace using
    using System;
    using System.Text;
    #endregion

    public class A2AUpdateSessionStateMessage : A2ABaseMessage
    {
        public string id;

        public string token;
        public string state;
        public string session;
        public string service;

        #region constructors

        public A2AUpdateSessionStateMessage()
        {
            id = getNewId();
        }

        /// <summary>
        /// A null or empty string gives an instance with only a fresh id; otherwise every field,
        /// the id included, comes from the XML.
        /// </summary>
        public A2AUpdateSessionStateMessage(string xml)
        {
            if (!String.IsNullOrEmpty(xml))
            {
                this.token  = GetValue(xml, "token");
                this.state = GetValue(xml, "state");
                this.session = GetValue(xml, "session");
                this.service = GetValue(xml, "service");
                id = base.getPropertyValue(xml, "alrania", "id");
            }
            else
            {
                id = getNewId();
            }
        }
        #endregion 

        public override string serialize()
        {
            StringBuilder res = new StringBuilder();
            // The type attribute holds the same text that A2AUpdateSessionStateResponseMessage
            // writes.
            res.AppendFormat("<alrania id=\"{0}\" type=\"updatesessionstaterespone\">", id);
            // CDATA lets values hold '<' and '&' without escaping, as long as they do not contain
            // "]]>".
            res.AppendFormat("<token><![CDATA[{0}]]></token>", token);
            res.AppendFormat("<service><![CDATA[{0}]]></service>", service);
            res.AppendFormat("<state><![CDATA[{0}]]></state>", state);
            res.AppendFormat("<session><![CDATA[{0}]]></session>", session);
            res.AppendFormat("</alrania>");
            return res.ToString();
        }
    }
}
