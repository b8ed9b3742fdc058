/*
 * Parses LMS user listings from XML into LMSUser records. Each parser reads several element lists
 * by tag name from the whole document and builds the i-th user from the i-th entry of each list,
 * so fields line up only when every user carries the same elements in the same order.
 * parseUsersEPSModule upper-cases Id, while parseUsers trims every value and upper-cases RemoteId
 * instead.
 */
using System.Collections.Generic;
using System.Xml;

namespace FlowDomain
{
    /// <summary>
    /// Fields with no element at a user's index stay null, since each is assigned only when its
    /// element exists.
    /// </summary>
    public class LMSUser
    {
        public string Id;
        public string FirstName;
        public string LastName;
        public string Name;
        public string StudentId;
        public string CourseMembershipId;
        public string RemoteId;


        public LMSUser()
        { }

        /// <summary>
        /// function for parsing xml from users received for EpsModule
        /// </summary>
        public static List<LMSUser> parseUsersEPSModule(string xml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml throws XmlException on malformed text, and nothing here catches it.
            xmlDoc.LoadXml(xml);

            XmlNodeList userIds = xmlDoc.GetElementsByTagName("userId");
            XmlNodeList userFirstNames = xmlDoc.GetElementsByTagName("firstName");
            XmlNodeList userLastNames = xmlDoc.GetElementsByTagName("lastName");
            XmlNodeList userStudentIds = xmlDoc.GetElementsByTagName("studentId");
            XmlNodeList userRemoteIds = xmlDoc.GetElementsByTagName("remoteId");
            XmlNodeList userCourses = xmlDoc.GetElementsByTagName("courseMemberShipId");

            List<LMSUser> usersList = new List<LMSUser>();
            LMSUser user = null;

            // Loops to Count inclusive; the extra pass finds null and is skipped. A user is built
            // only when both userId and firstName exist at index i, and the other lists are
            // checked one by one, so a missing studentId just leaves StudentId null.
            for (int i = 0; i <= userIds.Count; i++)
            {
                if (userIds.Item(i) != null & userFirstNames.Item(i) != null)
                {

                    user = new LMSUser();
                    user.Id = userIds.Item(i).InnerText;
                    // Matching is by position only: the i-th courseMemberShipId goes to the i-th
                    // user, whichever user element it actually sits in.
                    if(userCourses.Item(i) != null) user.CourseMembershipId = userCourses.Item(i).InnerText;
                        if (userFirstNames.Item(i) != null) user.FirstName = userFirstNames.Item(i).InnerText;
                        if (userLastNames.Item(i) != null) user.LastName = userLastNames.Item(i).InnerText;
                        if (userStudentIds.Item(i) != null) user.StudentId = userStudentIds.Item(i).InnerText;
                        if (userRemoteIds.Item(i) != null) user.RemoteId = userRemoteIds.Item(i).InnerText;

                        // We force uppercase in the user ID since LMSs almost never manage case-sensitive IDs.
                        if(!string.IsNullOrEmpty(user.Id)) user.Id = user.Id.ToUpper();

                    usersList.Add(user);
                }
            }
            return usersList;
        }

        /// <summary>
        /// Unlike parseUsersEPSModule, Id keeps its original case and only RemoteId is upper-cased,
        /// e.g. " ab12 " becomes "AB12" after trimming.
        /// </summary>
        public static List<LMSUser> parseUsers(string xml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            XmlNodeList userIds = xmlDoc.GetElementsByTagName("idUser");
            XmlNodeList userFirstNames = xmlDoc.GetElementsByTagName("firstname");
            XmlNodeList userLastNames = xmlDoc.GetElementsByTagName("lastname");
            XmlNodeList userCourses = xmlDoc.GetElementsByTagName("idAssignment");
            XmlNodeList userNames = xmlDoc.GetElementsByTagName("username");
            XmlNodeList userStudentIds = xmlDoc.GetElementsByTagName("idStudent");
            XmlNodeList userRemoteIds = xmlDoc.GetElementsByTagName("remoteId");
            List<LMSUser> usersList = new List<LMSUser>();
            LMSUser user = null;

            for (int i = 0; i <= userIds.Count; i++)
            {
                // This format requires idUser and username; a user with no firstname is still
                // kept, unlike the EPS parser.
                if (userIds.Item(i) != null & userNames.Item(i) != null)
                {
                    user = new LMSUser();
                    user.Id = userIds.Item(i).InnerText.Trim();
                    // Course membership comes from idAssignment here, and every value is trimmed
                    // before it is stored.
                    if (userCourses.Item(i) != null) user.CourseMembershipId = userCourses.Item(i).InnerText.Trim();
                    if (userFirstNames.Item(i) != null) user.FirstName = userFirstNames.Item(i).InnerText.Trim();
                    if (userLastNames.Item(i) != null) user.LastName = userLastNames.Item(i).InnerText.Trim();
                    if (userNames.Item(i) != null) user.Name = userNames.Item(i).InnerText.Trim();
                    if (userStudentIds.Item(i) != null) user.StudentId = userStudentIds.Item(i).InnerText.Trim();
                    if (userRemoteIds.Item(i) != null) user.RemoteId = userRemoteIds.Item(i).InnerText.Trim();

                    // We force uppercase in Remote ID since LMSs almost never manage case-sensitive IDs.
                    if(!string.IsNullOrEmpty(user.RemoteId)) user.RemoteId = user.RemoteId.ToUpper();

                    usersList.Add(user);
                }
            }
            return usersList;
        }

    }
}
