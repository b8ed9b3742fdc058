// Part of the stand-in for the homework web server: keeps what the TestBuilder uploads, one folder
// per homework under the data folder (homework.xml, test.xml, images/, completed), and the answers
// students hand in (answers/<student>.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace HomeworkServer
{
    public class HomeworkStore
    {
        private readonly string _dataFolder;
        private int _lastNumber;

        public HomeworkStore(string dataFolder)
        {
            _dataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            // Numbers go on from the homework folders already there.
            foreach (string folder in Directory.GetDirectories(dataFolder))
            {
                string name = Path.GetFileName(folder);
                int digits = name.Length;
                while (digits > 0 && char.IsDigit(name[digits - 1])) digits--;
                int number;
                if (int.TryParse(name.Substring(digits), out number) && number > _lastNumber)
                {
                    _lastNumber = number;
                }
            }
        }

        public string DataFolder
        {
            get { return _dataFolder; }
        }

        /// <summary>
        /// A new homework id: the prefix (letters and digits only, "HW" when empty) and the next number.
        /// </summary>
        public string CreateHomework(string prefix, string homeworkXml)
        {
            StringBuilder clean = new StringBuilder();
            foreach (char c in prefix ?? string.Empty)
            {
                if (char.IsLetterOrDigit(c)) clean.Append(c);
            }
            string id = (clean.Length == 0 ? "HW" : clean.ToString()) + "-" + Interlocked.Increment(ref _lastNumber);
            Directory.CreateDirectory(FolderOf(id));
            File.WriteAllText(Path.Combine(FolderOf(id), "homework.xml"), homeworkXml, Encoding.UTF8);
            return id;
        }

        public bool Exists(string id)
        {
            return IsValidId(id) && Directory.Exists(FolderOf(id));
        }

        public void SaveText(string id, string fileName, string text)
        {
            File.WriteAllText(Path.Combine(FolderOf(id), fileName), text, Encoding.UTF8);
        }

        public void SaveImage(string id, string externalId, byte[] data)
        {
            string folder = Path.Combine(FolderOf(id), "images");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(externalId)), data);
        }

        /// <summary>
        /// Null when the homework or the image is unknown.
        /// </summary>
        public byte[] LoadImage(string id, string externalId)
        {
            if (!Exists(id) || string.IsNullOrEmpty(externalId))
            {
                return null;
            }
            string file = Path.Combine(FolderOf(id), "images", Path.GetFileName(externalId));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        /// <summary>
        /// Null when the homework or the file is unknown.
        /// </summary>
        public XElement LoadXml(string id, string fileName)
        {
            string file = Exists(id) ? Path.Combine(FolderOf(id), fileName) : null;
            return file != null && File.Exists(file) ? XElement.Load(file) : null;
        }

        /// <summary>
        /// A student hands in the homework: one answer per question, in question order ("" for none).
        /// A second hand-in of the same student replaces the first.
        /// </summary>
        public void Submit(string id, string studentId, string firstName, string lastName, params string[] answers)
        {
            if (!Exists(id) || !IsValidId(studentId))
            {
                throw new ArgumentException("unknown homework or bad student id");
            }
            string folder = Path.Combine(FolderOf(id), "answers");
            Directory.CreateDirectory(folder);
            new XElement("Submission", new XAttribute("studentId", studentId), new XAttribute("firstName", firstName ?? string.Empty),
                new XAttribute("lastName", lastName ?? string.Empty), new XAttribute("time", DateTime.UtcNow.ToString("o")),
                answers.Select(a => new XElement("Answer", a))).Save(Path.Combine(folder, studentId + ".xml"));
        }

        /// <summary>
        /// The hand-ins, in the order they came.
        /// </summary>
        public List<XElement> Submissions(string id)
        {
            string folder = Path.Combine(FolderOf(id), "answers");
            if (!Directory.Exists(folder))
            {
                return new List<XElement>();
            }
            return Directory.GetFiles(folder, "*.xml").Select(f => XElement.Load(f)).OrderBy(s => (string)s.Attribute("time")).ToList();
        }

        private string FolderOf(string id)
        {
            return Path.Combine(_dataFolder, id);
        }

        private static bool IsValidId(string id)
        {
            return !string.IsNullOrEmpty(id) && id == Path.GetFileName(id) && id != "." && id != "..";
        }
    }
}
