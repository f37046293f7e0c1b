// Stand-in for io.api's clsIni: an INI file ([section], key=value) read and written in managed code.
using System;
using System.Collections.Generic;
using System.IO;

namespace io.api
{
    public class clsIni
    {
        static readonly object Lock = new object();

        public clsIni(string fileName)
        {
            FileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
        }

        public string FileName { get; }

        List<string> Load() => File.Exists(FileName) ? new List<string>(File.ReadAllLines(FileName)) : new List<string>();

        static bool IsSection(string line, string section) => line.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase);

        static int Find(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                    inSection = IsSection(line, section);
                else if (inSection && line.Contains("=") && line.Substring(0, line.IndexOf('=')).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            lock (Lock)
            {
                var lines = Load();
                int i = Find(lines, section, key);
                return i < 0 ? defaultValue : lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
            }
        }

        public void WriteString(string section, string key, string value)
        {
            lock (Lock)
            {
                var lines = Load();
                int i = Find(lines, section, key);
                if (i >= 0)
                    lines[i] = key + "=" + value;
                else
                {
                    int s = lines.FindIndex(l => IsSection(l, section));
                    if (s < 0)
                    {
                        lines.Add("[" + section + "]");
                        s = lines.Count - 1;
                    }
                    int end = s + 1;
                    while (end < lines.Count && !lines[end].Trim().StartsWith("["))
                        end++;
                    while (end > s + 1 && lines[end - 1].Trim().Length == 0)
                        end--;
                    lines.Insert(end, key + "=" + value);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
                File.WriteAllLines(FileName, lines);
            }
        }

        public int ReadInteger(string section, string key, int defaultValue) => int.TryParse(ReadString(section, key, null), out int v) ? v : defaultValue;

        public void WriteInteger(string section, string key, int value) => WriteString(section, key, value.ToString());

        public void AddInteger(string section, string key, int value)
        {
            lock (Lock)
                WriteInteger(section, key, ReadInteger(section, key, 0) + value);
        }

        public uint ReadUnsignedInteger(string section, string key, uint defaultValue) => uint.TryParse(ReadString(section, key, null), out uint v) ? v : defaultValue;

        public void WriteUnsignedInteger(string section, string key, uint value) => WriteString(section, key, value.ToString());
    }
}
