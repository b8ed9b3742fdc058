/*
 * Reads and writes the XML result of a session-state update: an rsok flag, a msg text and the id
 * attribute of the alrania root. A null or empty input gives rsOk false and a fresh id.
 */
namespace AlraNia
{
    #region namespace using
    using System;
    using System.Text;
    #endregion

    public class A2AUpdateSessionStateResponseMessage : A2ABaseMessage
    {
        public string id;

        public bool rsOk;
        public string message;

        public A2AUpdateSessionStateResponseMessage()
        {
            id = getNewId();
        }

        public A2AUpdateSessionStateResponseMessage(string xml)
        {
            if (!String.IsNullOrEmpty(xml))
            {
                // ToLower makes this parse ignore case, so "True" and "TRUE" both give true and
                // any other text gives false.
                rsOk = GetValue(xml, "rsok").ToLower().CompareTo("true") == 0;
                this.message = GetValue(xml, "msg");
                id = base.getPropertyValue(xml, "alrania", "id");
            }
            else
            {
                id = getNewId();
            }
        }

        public override string serialize()
        {
            StringBuilder res = new StringBuilder();
            res.AppendFormat("<alrania id=\"{0}\" type=\"updatesessionstaterespone\">", id);
            res.AppendFormat("<msg><![CDATA[{0}]]></msg>", this.message);
            // Written in lowercase, which the parse above also accepts.
            res.AppendFormat("<rsok>{0}</rsok>", rsOk?"true":"false");
            res.AppendFormat("</alrania>");
            return res.ToString();
        }
    }
}
