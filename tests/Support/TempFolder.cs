/*
 * Gives each test a uniquely named directory under the system temp path, writes files into it and
 * deletes it with all contents on Dispose.
 */
using System;
using System.IO;

namespace DataPlus.Tests.Support
{
    /// <summary>
    /// A folder of the test's own, removed afterwards.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dataplus-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        /// <summary>
        /// Names may include subfolders, such as "sub/b.csv.gz", whose directories are made first;
        /// the default text is a two-line CSV.
        /// </summary>
        public string File(string name, string text = "a,b\n1,2\n")
        {
            string fullName = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fullName));
            System.IO.File.WriteAllText(fullName, text);
            return fullName;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
