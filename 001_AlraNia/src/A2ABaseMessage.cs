/*
 * Provides the shared string-scanning helpers that the message classes use to read their
 * hand-built XML-like text, plus list serializers and parsers for message, post-message and user
 * records. No XML parser is involved: getPropertyValue and GetValue find markers with IndexOf and
 * cut substrings by position, and return an empty string whenever a marker is missing. The Process
 * methods walk repeated wrapper elements from left to right, pass each slice to GetValue or to a
 * record constructor, and collect the results. getNewId hands out sequential ids from one static
 * counter that all message types share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace AlraNia
{
    public class A2ABaseMessage
    {
        //Using simple message ID's
        public static int _lastId = 0;



        public A2ABaseMessage()
        {
        }

        public static string getNewId()
        {
            _lastId++;
            return _lastId.ToString();
        }

        public virtual string serialize()
        {
            return String.Empty;
        }

        /// <summary>
        /// Finds the first "&lt;tag", then the first occurrence of property_name anywhere after it,
        /// and returns the text between the next two double quotes. For &lt;alrania id="7"
        /// type="ack"&gt; with property id it returns 7. Because the name search is plain text, it
        /// can also match inside another attribute's value or the element body.
        /// </summary>
        public string getPropertyValue(string xml, string tag, string property_name)
        {
            int tagPos = -1;
            int propPos = -1;
            int propOpen = -1;
            int propClose = -1;

            tagPos = xml.IndexOf("<" + tag);

            if (tagPos == -1) return String.Empty;

            propPos = xml.IndexOf(property_name, tagPos+1);

            if (propPos == -1) return String.Empty;

            propOpen = xml.IndexOf('\"', propPos + 1);

            if (propOpen == -1) return String.Empty;

            propClose = xml.IndexOf('\"', propOpen + 1);

            if (propClose == -1) return String.Empty;

            return xml.Substring(propOpen + 1, propClose - (propOpen + 1));
        }

        /// <summary>
        /// Returns the text between the first "&lt;tag" opening and the next "&lt;/tag" after it.
        /// Matching is by prefix, so the first element whose name starts with tag wins. Any missing
        /// marker yields an empty string.
        /// </summary>
        public static string GetValue(string xml, string tag)
        {
            int openpos = -1;
            int closepos = -1;
            int contentpos = -1;

            openpos = xml.IndexOf("<" + tag);
            if (openpos == -1) return String.Empty;

            contentpos = xml.IndexOf(">", openpos + 1);
            if (contentpos == -1) return String.Empty;

            closepos = xml.IndexOf("</" + tag, contentpos + 1);

            if (closepos == -1) return String.Empty;

            string result = xml.Substring(contentpos + 1, closepos - contentpos - 1);

            // Handle the "null"
            if (result.CompareTo("null") == 0 || result.CompareTo("<![CDATA[]]>") == 0)
            {
                result = String.Empty;
            }

            // Handle the CDATA format if they're using it
            if (result.IndexOf("<![CDATA") == 0 && result.Length > 11)
            {
                // "<![CDATA[" is 9 characters and "]]>" is 3, so "<![CDATA[ab]]>" (length 14)
                // becomes Substring(9, 2) = "ab". The length guard keeps Length - 12 from going
                // negative.
                result = result.Substring(9, result.Length-3-9);
            }

            return result;
        }


        /// <summary>
        /// Writes each record as a &lt;message&gt; element with most text fields in CDATA. A null
        /// or empty list gives an empty string.
        /// </summary>
        public string SerializeItems(List<A2AMessageInfo> itemList)
        {
            string xmlItems = String.Empty;

            if (itemList != null && itemList.Count() > 0)
            {
                foreach (A2AMessageInfo itm in itemList)
                {
                    xmlItems += "<message>";
                    xmlItems += "<mid>" + itm.messageId + "</mid>";
                    xmlItems += "<mt><![CDATA[" + itm.messageType + "]]></mt>";
                    xmlItems += "<mc><![CDATA[" + itm.messageContent + "]]></mc>";
                    xmlItems += "<suid><![CDATA[" + itm.sourceUserId + "]]></suid>";
                    xmlItems += "<mid>" + itm.sentTime.ToString() + "</mid>";
                    xmlItems += "</message>";
                }
            }
            return xmlItems;
        }

        public List<A2AMessageInfo> ProcessItems(string xml)
        {
            List<A2AMessageInfo> tmpList = new List<A2AMessageInfo>();

            if (String.IsNullOrEmpty(xml))
            {
                return tmpList;
            }

            int openpos = -1;
            int posclose = -1;
            int lastpos = -1;
            int endpos = -1;

            string xmlResult;

            int pos = 0;


            // Both markers are searched from the same start. The loop stops when no opening
            // remains or when the closing tag comes before the body would begin, because
            // "<message>" is 9 characters long.
            openpos = xml.IndexOf("<message>", pos);
            endpos = xml.IndexOf("</message>", pos);

            do
            {
                
                if (openpos == -1 || endpos < openpos + 9)
                {
                    break;
                }

                xmlResult = xml.Substring(openpos + 9, endpos - openpos - 9);

                A2AMessageInfo info = new A2AMessageInfo();

                info.messageId = GetValue(xmlResult, "mid");
                info.messageType = GetValue(xmlResult, "mt");
                try
                {
                    // Content is URL-decoded. If decoding throws, the raw text is kept instead.
                    info.messageContent = System.Web.HttpUtility.UrlDecode(GetValue(xmlResult, "mc"));
                }
                catch (Exception ex)
                {
                    info.messageContent = GetValue(xmlResult, "mc");
                }

                info.sourceUserId = GetValue(xmlResult, "suid");
                // sentTime is not read from the text. It is the local time of parsing, cut to
                // whole seconds.
                info.sentTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                
                tmpList.Add(info);

                // Resuming one past the closing tag makes each later search start after the record
                // just taken.
                pos = endpos + 1;
                
                openpos = xml.IndexOf("<message>", pos);
                endpos = xml.IndexOf("</message>", pos);
            
            } while (openpos != -1 && endpos != -1);

            return tmpList;
        }

        /// <summary>
        /// Runs the same scan as ProcessItems but over &lt;epm&gt; wrappers, which are 5 characters
        /// long. Each body goes whole to the A2APostMessage constructor, and SerializePostMessages
        /// writes the matching wrappers.
        /// </summary>
        public List<A2APostMessage> ProcessPostMessages(string xml)
        {
            List<A2APostMessage> tmpList = new List<A2APostMessage>();

            if (String.IsNullOrEmpty(xml))
            {
                return tmpList;
            }

            int openpos = -1;
            int posclose = -1;
            int lastpos = -1;
            int endpos = -1;

            string xmlResult;

            int pos = 0;


            openpos = xml.IndexOf("<epm>", pos);
            endpos = xml.IndexOf("</epm>", pos);

            do
            {
                
                if (openpos == -1 || endpos < openpos + 5)
                {
                    break;
                }

                xmlResult = xml.Substring(openpos + 5, endpos - openpos - 5);

                A2APostMessage info = new A2APostMessage(xmlResult);

                tmpList.Add(info);

                pos = endpos + 1;
                
                openpos = xml.IndexOf("<epm>", pos);
                endpos = xml.IndexOf("</epm>", pos);
            
            } while (openpos != -1 && endpos != -1);

            return tmpList;
        }

        public string SerializePostMessages(List<A2APostMessage> itemList)
        {
            StringBuilder sBuilder = new StringBuilder();

            if (itemList != null && itemList.Count() > 0)
            {
                foreach (A2APostMessage itm in itemList)
                {
                    sBuilder.Append("<epm>");
                    sBuilder.Append(itm.serialize());
                    sBuilder.Append("</epm>");
                }
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Concatenates each user's own serialize output and adds no wrapper here.
        /// </summary>
        public string SerializeUsers(List<A2AUserInfo> itemList)
        {
            string xmlItems = String.Empty;

            if (itemList != null && itemList.Count > 0)
            {
                foreach (A2AUserInfo itm in itemList)
                {
                     xmlItems += itm.serialize();
                }
            }
            return xmlItems;
        }

        /// <summary>
        /// Splits on &lt;user&gt; wrappers, which are 6 characters long, and builds each
        /// A2AUserInfo from the body between them. Null or empty input gives an empty list.
        /// </summary>
        public List<A2AUserInfo> ProcessUsers(string xml)
        {
            List<A2AUserInfo> tmpList = new List<A2AUserInfo>();

            if (String.IsNullOrEmpty(xml))
            {
                return tmpList;
            }

            int openpos = -1;
            int posclose = -1;
            int lastpos = -1;
            int endpos = -1;

            string xmlResult;

            int pos = 0;

            openpos = xml.IndexOf("<user>", pos);
            endpos = xml.IndexOf("</user>", pos);

            do
            {
                if (openpos == -1 || endpos < openpos + 6)
                {
                    break;
                }

                xmlResult = xml.Substring(openpos + 6, endpos - openpos - 6);

                A2AUserInfo info = new A2AUserInfo(xmlResult);
                
                tmpList.Add(info);

                pos = endpos + 1;

                openpos = xml.IndexOf("<user>", pos);
                endpos = xml.IndexOf("</user>", pos);

            } while (openpos != -1 && endpos != -1);

            return tmpList;
        }
    }
}
