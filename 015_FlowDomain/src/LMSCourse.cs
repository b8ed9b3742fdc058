/*
 * Turns XML course listings into LMSCourse objects, each tagged with the server URL passed in. The
 * two parsers read different element names, id and name for the EPS module format and idCourse and
 * fullname otherwise, and both pair the i-th id with the i-th name across the whole document. Only
 * parseCourses trims the values.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace FlowDomain
{
    public class LMSCourse
    {
        public string Id;
        public string Name;
        public string baseServerURL;

        public LMSCourse()
        { }

        public static List<LMSCourse> parseCoursesEPSModule(string xml, string serverURL)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            // Matches id and name elements at any depth, in document order, so pairing holds only
            // if each course carries exactly one of each.
            XmlNodeList courseIds = xmlDoc.GetElementsByTagName("id");
            XmlNodeList courseNames = xmlDoc.GetElementsByTagName("name");

            List<LMSCourse> courseList = new List<LMSCourse>();
            LMSCourse course = null;

            // The loop goes to Count inclusive; Item returns null past the end, so that last pass
            // adds nothing.
            for (int i = 0; i <= courseIds.Count; i++)
            {
                if (courseIds.Item(i) != null & courseNames.Item(i) != null)
                {
                    course = new LMSCourse();
                    course.Id = courseIds.Item(i).InnerText;
                    course.Name = courseNames.Item(i).InnerText;
                    course.baseServerURL = serverURL;
                    courseList.Add(course);
                }
            }
            return courseList;
        }


        public static List<LMSCourse> parseCourses(string xml, string serverURL)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            XmlNodeList courseIds = xmlDoc.GetElementsByTagName("idCourse");
            XmlNodeList courseNames = xmlDoc.GetElementsByTagName("fullname"); 

            List<LMSCourse> courseList = new List<LMSCourse>();
            LMSCourse course = null;

            for (int i = 0; i <= courseIds.Count; i++)
            {
                if (courseIds.Item(i) != null & courseNames.Item(i) != null)
                {
                    course = new LMSCourse();
                    course.Id = courseIds.Item(i).InnerText.Trim();
                    course.Name = courseNames.Item(i).InnerText.Trim();
                    // A null serverURL throws NullReferenceException as soon as a course is found;
                    // parseCoursesEPSModule stores it as given instead.
                    course.baseServerURL = serverURL.Trim();
                    courseList.Add(course);
                }
            }
            return courseList;
        }
    }
}
