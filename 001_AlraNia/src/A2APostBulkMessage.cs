/*
 * Carries a list of post messages in one frame. The XML constructor reads the token, the id
 * attribute and the nested list from bulkmessages. Serialize writes them back as a "postBulk"
 * element, with the list text from SerializePostMessages placed inside CDATA. A null or empty xml
 * only gets a fresh id.
 */
using System.Collections.Generic;
using System.Text;
using AlraNia;

public class A2APostBulkMessage : A2ABaseMessage
{
    public string token;
    public string id;
    public List<A2APostMessage> messages;

    public A2APostBulkMessage()
    {
        id = getNewId();
    }

    public A2APostBulkMessage(string xml)
    {
        if (!string.IsNullOrEmpty(xml))
        {
            token = GetValue(xml, "token");
            messages = ProcessPostMessages(GetValue(xml, "bulkmessages"));
            id = getPropertyValue(xml, "alrania", "id");
        }
        else
        {
            id = getNewId();
        }
    }

    public override string serialize()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendFormat("<alrania id=\"{0}\" type=\"postBulk\">", id);
        sb.AppendFormat("<token><![CDATA[{0}]]></token>", token);
        sb.AppendFormat("<bulkmessages><![CDATA[{0}]]></bulkmessages>", SerializePostMessages(messages));
        sb.AppendFormat("</alrania>");

        return sb.ToString();
    }
}
