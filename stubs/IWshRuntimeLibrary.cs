// Stand-in for IWshRuntimeLibrary (Windows Script Host shortcuts): CreateShortcut returns a shortcut whose
// Save() writes a small text file at its path naming its target. A Windows path is read with '/' for '\', a
// leading '\' (an empty special folder, as Mono has for Startup) as the working directory.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public interface IWshShell3
    {
        object CreateShortcut(string pathLink);
    }

    public class WshShellClass : IWshShell3
    {
        class Shortcut : IWshShortcut
        {
            public string FullName;
            public string TargetPath { get; set; }
            public string Description { get; set; }
            public string IconLocation { get; set; }
            public string WorkingDirectory { get; set; }
            public void Save()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FullName));
                File.WriteAllText(FullName, "[InternetShortcut]\nTarget=" + TargetPath + "\nWorkingDirectory=" + WorkingDirectory + "\n");
            }
        }

        public object CreateShortcut(string pathLink) => new Shortcut { FullName = Path.GetFullPath(pathLink.TrimStart('\\').Replace('\\', Path.DirectorySeparatorChar)) };
    }

    public class WshShell : WshShellClass { }
}
