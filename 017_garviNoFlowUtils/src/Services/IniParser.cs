using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace garviNo.FlowUtils.Services
{
    /// <summary>
    /// Reads an INI file ("[section]" lines followed by "key=value" lines) into memory; changes
    /// are written back only by SaveSettings. A missing file reads as empty.
    /// </summary>
    public class IniParser
    {
        private readonly string _path;
        private readonly List<string> _sections = new List<string>();
        private readonly Dictionary<string, List<KeyValuePair<string, string>>> _settings =
            new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);

        public IniParser(string iniPath)
        {
            _path = iniPath;
            if (!File.Exists(iniPath))
            {
                return;
            }

            string section = string.Empty;
            foreach (string rawLine in File.ReadAllLines(iniPath))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    GetSection(section);
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals < 0)
                {
                    AddSetting(section, line, null);
                }
                else
                {
                    AddSetting(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
                }
            }
        }

        /// <summary>
        /// The first value stored under the key, or null when there is none.
        /// </summary>
        public string GetSetting(string sectionName, string settingName)
        {
            List<KeyValuePair<string, string>> section;
            if (!_settings.TryGetValue(sectionName, out section))
            {
                return null;
            }
            foreach (KeyValuePair<string, string> pair in section)
            {
                if (string.Equals(pair.Key, settingName, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends the key even when it is already present; DeleteSetting first to replace it.
        /// </summary>
        public void AddSetting(string sectionName, string settingName, string settingValue)
        {
            GetSection(sectionName).Add(new KeyValuePair<string, string>(settingName, settingValue));
        }

        public void DeleteSetting(string sectionName, string settingName)
        {
            List<KeyValuePair<string, string>> section;
            if (_settings.TryGetValue(sectionName, out section))
            {
                section.RemoveAll(pair => string.Equals(pair.Key, settingName, StringComparison.OrdinalIgnoreCase));
            }
        }

        public void SaveSettings()
        {
            StringBuilder text = new StringBuilder();
            // Keys outside any section go first, so they read back outside every section.
            foreach (string sectionName in _sections.OrderBy(name => name.Length > 0))
            {
                if (sectionName.Length > 0)
                {
                    text.AppendLine("[" + sectionName + "]");
                }
                foreach (KeyValuePair<string, string> pair in _settings[sectionName])
                {
                    text.AppendLine(pair.Value == null ? pair.Key : pair.Key + "=" + pair.Value);
                }
                text.AppendLine();
            }
            File.WriteAllText(_path, text.ToString());
        }

        private List<KeyValuePair<string, string>> GetSection(string sectionName)
        {
            List<KeyValuePair<string, string>> section;
            if (!_settings.TryGetValue(sectionName, out section))
            {
                section = new List<KeyValuePair<string, string>>();
                _settings[sectionName] = section;
                _sections.Add(sectionName);
            }
            return section;
        }
    }
}
