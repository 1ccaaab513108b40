// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary, a COM library that
// can't be had here): only the shortcut members that Commit calls. Save writes the shortcut
// as a text file at its path, one Name=value line for each value.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string Arguments { get; set; }
        string TargetPath { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string WorkingDirectory { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new Shortcut { FullName = pathLink };
        }

        class Shortcut : IWshShortcut
        {
            public string FullName;
            public string Arguments { get; set; }
            public string TargetPath { get; set; }
            public int WindowStyle { get; set; }
            public string Description { get; set; }
            public string WorkingDirectory { get; set; }
            public string IconLocation { get; set; }

            public void Save()
            {
                File.WriteAllLines(FullName, new[] {
                    "Arguments=" + Arguments, "TargetPath=" + TargetPath, "WindowStyle=" + WindowStyle,
                    "Description=" + Description, "WorkingDirectory=" + WorkingDirectory, "IconLocation=" + IconLocation });
            }
        }
    }
}
