/*
 * Holds an LMS group id and name; ParseGroups ignores its XML and server URL and returns a new
 * empty list.
 */
using System.Collections.Generic;

namespace FlowDomain
{
    public class LMSGroup
    {
        public string Id;
        public string Name;

        public static List<LMSGroup> ParseGroups(string xml, string serverURL)
        {
            List<LMSGroup> groups = new List<LMSGroup>();
            
            return groups;
        }

        public LMSGroup()
        { }
    }
}
