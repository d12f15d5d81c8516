using System;
using System.IO;

namespace seltaRen.Tests
{
    /// <summary>
    /// The program keeps its files under the config and data folders, which the test command
    /// points at a temporary folder (XDG_CONFIG_HOME, XDG_DATA_HOME). Fresh() empties them.
    /// </summary>
    internal static class TestHome
    {
        public static string Config
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
        }

        public static string Data
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
        }

        /// <summary>The repository's root folder, above the test's output folder.</summary>
        public static string Repository
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "stubs")))
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                return dir;
            }
        }

        public static void Fresh()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME")) || string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_DATA_HOME")))
                throw new InvalidOperationException("Run the tests with XDG_CONFIG_HOME and XDG_DATA_HOME set to a temporary folder (see README).");
            foreach (string dir in new[] { Path.Combine(Config, "catman"), Path.Combine(Data, "catman") })
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
        }
    }
}
