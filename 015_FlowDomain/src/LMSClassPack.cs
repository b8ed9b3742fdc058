/*
 * Parses an XML string into class pack id and name pairs by matching the i-th cpid element with
 * the i-th cpname element anywhere in the document, trimming both. ToString returns the name, so a
 * list of these shows names.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace FlowDomain
{
    public class LMSClassPack
    {
        public string Id; 
        public string Name; 

        public LMSClassPack() 
        { } 

        public static List<LMSClassPack> parseClasspacks(string xml) 
        { 
            XmlDocument xmlDoc = new XmlDocument(); 
            // LoadXml throws XmlException on malformed text, and nothing here catches it.
            xmlDoc.LoadXml(xml);

            XmlNodeList cpids = xmlDoc.GetElementsByTagName("cpid");
            XmlNodeList cpnames = xmlDoc.GetElementsByTagName("cpname"); 

            List<LMSClassPack> cpList = new List<LMSClassPack>(); 
            LMSClassPack cp = null; 

            // The loop runs one index past the end; Item returns null there, so the null check
            // skips that pass. Extra cpname elements beyond the cpid count are ignored.
            for (int i = 0; i <= cpids.Count; i++) 
            { 
                if (cpids.Item(i) != null & cpnames.Item(i) != null) 
                { 
                    cp = new LMSClassPack();
                    cp.Id = cpids.Item(i).InnerText.Trim();
                    cp.Name = cpnames.Item(i).InnerText.Trim();
                    cpList.Add(cp); 
                } 
            }
            return cpList; 
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
