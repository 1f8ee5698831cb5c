/*
 * Runs report sections the way the form does and supplies their input. Text and Html each build a
 * FileInformationManager with one format turned on, let the test write into it, and decode
 * GetBytes as UTF-8. The static initializer finds the repository root, then puts its stubs folder
 * ahead of PATH for the whole test process, so programs the sections start are looked up there
 * first. SetValue, DeleteValue and DeleteKey change HKEY_LOCAL_MACHINE, which all tests share.
 */
using System;
using System.IO;
using System.Text;
using CrmDiagTool2011;
using Microsoft.Win32;
using Xunit;

// The tests share Mono's registry (HKEY_LOCAL_MACHINE), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CrmDiagTool2011.Tests
{
    /// <summary>
    /// Writes report sections as the main form does, with stubs/ first on PATH, and the
    /// registry input the sections read.
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>
        /// Initialized before the static constructor body runs, and that body uses it.
        /// </summary>
        public static readonly string RepositoryRoot = FindRepositoryRoot();

        static TestEnvironment()
        {
            string stubs = Path.Combine(RepositoryRoot, "stubs");
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Walks up from the test assembly's folder to the nearest ancestor that holds a stubs
        /// directory.
        /// </summary>
        private static string FindRepositoryRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }

        public static string Text(Action<FileInformationManager> write)
        {
            FileInformationManager report = new FileInformationManager(true, false);
            write(report);
            // UTF-8 decoding keeps a leading byte order mark as U+FEFF; it is trimmed so the first
            // line starts with the report's rule.
            return Encoding.UTF8.GetString(report.GetBytes(true)).TrimStart('\uFEFF');
        }

        public static string Html(Action<FileInformationManager> write)
        {
            FileInformationManager report = new FileInformationManager(false, true);
            write(report);
            return Encoding.UTF8.GetString(report.GetBytes(false));
        }

        public static void SetValue(string keyPath, string name, string value)
        {
            // CreateSubKey opens the key for writing, creating it and any missing parents.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue(name, value);
            }
        }

        public static void DeleteValue(string keyPath, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, true))
            {
                // With false, a missing value is ignored.
                key.DeleteValue(name, false);
            }
        }

        public static void DeleteKey(string keyPath)
        {
            // With false, a missing key is ignored.
            Registry.LocalMachine.DeleteSubKeyTree(keyPath, false);
        }
    }
}
