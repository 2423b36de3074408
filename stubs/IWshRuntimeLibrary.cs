// Stand-in for the Windows Script Host shortcut object, which does not exist outside Windows.
// A shortcut is kept as a small text file of "Property=value" lines at the path it was created
// for; CreateShortcut reads an existing file back, and a missing one gives empty properties.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Description { get; set; }
        string WorkingDirectory { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private string m_path;
        private string m_target = "";
        private string m_description = "";
        private string m_workingDirectory = "";
        private string m_iconLocation = "";

        public WshShortcut(string path)
        {
            m_path = path;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq < 0)
                {
                    continue;
                }
                string value = line.Substring(eq + 1);
                switch (line.Substring(0, eq))
                {
                    case "TargetPath": m_target = value; break;
                    case "Description": m_description = value; break;
                    case "WorkingDirectory": m_workingDirectory = value; break;
                    case "IconLocation": m_iconLocation = value; break;
                }
            }
        }

        public string TargetPath { get { return m_target; } set { m_target = value; } }
        public string Description { get { return m_description; } set { m_description = value; } }
        public string WorkingDirectory { get { return m_workingDirectory; } set { m_workingDirectory = value; } }
        public string IconLocation { get { return m_iconLocation; } set { m_iconLocation = value; } }

        public void Save()
        {
            File.WriteAllLines(m_path, new string[] {
                "TargetPath=" + m_target,
                "Description=" + m_description,
                "WorkingDirectory=" + m_workingDirectory,
                "IconLocation=" + m_iconLocation });
        }
    }
}
