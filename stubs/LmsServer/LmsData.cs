// Part of the stand-in for the LMS servers: the teachers, courses and rosters a server holds (read
// from lms.xml) and what Flow sends it (grades with their reports, device ids), kept in memory and,
// with a data folder, written under received/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace LmsServer
{
    /// <summary>
    /// lms.xml: &lt;lms&gt;&lt;teacher username= password=/&gt;&lt;course id= fullname= teacher=&gt;
    /// &lt;student idUser= username= firstname= lastname= idStudent= idAssignment= remoteId=/&gt;
    /// &lt;/course&gt;&lt;/lms&gt;.
    /// </summary>
    public class LmsData
    {
        private static readonly string[] StudentFields = { "idUser", "username", "firstname", "lastname", "idStudent", "idAssignment", "remoteId" };

        private readonly XElement _lms;
        private readonly string _folder;
        private readonly List<XElement> _grades = new List<XElement>();
        private int _received;

        /// <summary>
        /// A null folder keeps what is received in memory only.
        /// </summary>
        public LmsData(XElement lms, string folder)
        {
            _lms = lms;
            _folder = folder;
        }

        public static LmsData Load(string folder)
        {
            string file = Path.Combine(folder, "lms.xml");
            Directory.CreateDirectory(folder);
            return new LmsData(File.Exists(file) ? XElement.Load(file) : new XElement("lms"), folder);
        }

        /// <summary>
        /// The sessiongrades elements received, oldest first.
        /// </summary>
        public IList<XElement> Grades
        {
            get { lock (_lms) return _grades.ToList(); }
        }

        public bool SignIn(string userName, string password)
        {
            lock (_lms)
            {
                return !string.IsNullOrEmpty(userName) && _lms.Elements("teacher").Any(t => (string)t.Attribute("username") == userName && (string)t.Attribute("password") == password);
            }
        }

        /// <summary>
        /// The courses the teacher teaches.
        /// </summary>
        public string CoursesXml(string teacher)
        {
            lock (_lms)
            {
                return new XElement("courses", CoursesOf(teacher).Select(c => new XElement("course",
                    new XElement("idCourse", (string)c.Attribute("id")),
                    new XElement("fullname", (string)c.Attribute("fullname"))))).ToString();
            }
        }

        /// <summary>
        /// The course's roster, every field written for every student (the clients pair the fields
        /// by position); null when the teacher does not teach the course.
        /// </summary>
        public string StudentsXml(string teacher, string courseId)
        {
            lock (_lms)
            {
                XElement course = CoursesOf(teacher).FirstOrDefault(c => (string)c.Attribute("id") == courseId);
                if (course == null)
                {
                    return null;
                }
                return new XElement("users", course.Elements("student").Select(s => new XElement("user",
                    StudentFields.Select(f => new XElement(f, (string)s.Attribute(f) ?? string.Empty))))).ToString();
            }
        }

        /// <summary>
        /// Keeps a grades upload (epsws/sessiongrades) and its report. Returns null when kept, else
        /// the reason: the course is not the teacher's, or a grade names a user not on its roster.
        /// </summary>
        public string ReceiveGrades(string teacher, string gradesXml, string reportName, byte[] report)
        {
            XElement grades;
            try
            {
                grades = XElement.Parse(gradesXml).Element("sessiongrades");
            }
            catch (Exception)
            {
                grades = null;
            }
            if (grades == null)
            {
                return "malformed grades";
            }
            lock (_lms)
            {
                string courseId = (string)grades.Element("courseid");
                XElement course = CoursesOf(teacher).FirstOrDefault(c => (string)c.Attribute("id") == courseId);
                if (course == null)
                {
                    return "unknown course " + courseId;
                }
                foreach (XElement grade in grades.Elements("grade"))
                {
                    string userId = (string)grade.Element("userid");
                    if (!course.Elements("student").Any(s => string.Equals((string)s.Attribute("idUser"), userId, StringComparison.OrdinalIgnoreCase)))
                    {
                        return "unknown username " + userId;
                    }
                }
                _grades.Add(grades);
                int n = ++_received;
                Save("grades-" + n + ".xml", Encoding.UTF8.GetBytes(grades.ToString()));
                if (report != null)
                {
                    Save("report-" + n + "-" + Path.GetFileName(reportName ?? "report.html"), report);
                }
                return null;
            }
        }

        /// <summary>
        /// Takes the device ids Flow sends (ecws-update-devices) as the students' remote ids; returns
        /// how many students were updated, or -1 when the course is not the teacher's.
        /// </summary>
        public int ReceiveDevices(string teacher, string devicesXml)
        {
            XElement update = XElement.Parse(devicesXml);
            lock (_lms)
            {
                XElement course = CoursesOf(teacher).FirstOrDefault(c => (string)c.Attribute("id") == (string)update.Element("rosterid"));
                if (course == null)
                {
                    return -1;
                }
                int updated = 0;
                foreach (XElement device in update.Descendants("device"))
                {
                    XElement student = course.Elements("student").FirstOrDefault(s => string.Equals((string)s.Attribute("idUser"), (string)device.Element("uid"), StringComparison.OrdinalIgnoreCase));
                    if (student != null)
                    {
                        student.SetAttributeValue("remoteId", (string)device.Element("did"));
                        updated++;
                    }
                }
                Save("devices-" + (++_received) + ".xml", Encoding.UTF8.GetBytes(update.ToString()));
                return updated;
            }
        }

        private IEnumerable<XElement> CoursesOf(string teacher)
        {
            return _lms.Elements("course").Where(c => (string)c.Attribute("teacher") == teacher);
        }

        private void Save(string name, byte[] content)
        {
            if (_folder == null)
            {
                return;
            }
            string folder = Path.Combine(_folder, "received");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name), content);
        }
    }
}
