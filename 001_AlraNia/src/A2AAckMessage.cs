using System;
using System.Text;

namespace AlraNia
{
    /// <summary>
    /// Acknowledgement for a delivered message; serialize writes the tag rsok, and the xml
    /// constructor reads the tag rsok and treats it as true only when its content is exactly "true".
    /// </summary>
    public class A2AAckMessage: A2ABaseMessage
    {
        public string id;
        public string messageId;
        public bool rsOk = false;

        public A2AAckMessage()
        {
            id = getNewId();
        }

        public A2AAckMessage(string xml)
        {
            // An empty string gets a fresh id; a null argument is not caught here and fails on the
            // first lookup.
            if (xml != String.Empty)
            {
                id = getPropertyValue(xml, "alrania", "id");
                messageId = GetValue(xml, "mid");
                rsOk = GetValue(xml, "rsok").CompareTo("true") == 0;
            }
            else
            {
                id = getNewId();
            }
        }

        public override string serialize()
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.AppendFormat("<alrania id=\"{0}\" type=\"ack\">", id);
            strBuilder.AppendFormat("<rsok>{0}</rsok>", (rsOk == false)?"false":"true");
            strBuilder.AppendFormat("<mid><![CDATA[{0}]]></mid>", messageId);
            strBuilder.AppendFormat("</alrania>");

            return strBuilder.ToString();
        }
    }
}
