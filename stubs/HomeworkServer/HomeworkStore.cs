// Part of the stand-in for the homework web server: keeps what the TestBuilder uploads, one folder
// per homework under the data folder (homework.xml, test.xml, images/, completed).
using System;
using System.IO;
using System.Text;
using System.Threading;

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
