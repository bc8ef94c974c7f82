/*
 * Gives each test its own temporary app data folder and a CPSystem built on it. The folder is
 * handed over through a process-wide environment variable, which is why tests in the assembly do
 * not run in parallel. The constructor starts the system unless told not to, so a test can first
 * install what must be there at start-up. Dispose shuts the system down, clears the variable and
 * deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using QUARORIO.BasicTools;
using QUARORIO.CP.SystemImpl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUARORIO.Tests
{
    /// <summary>
    /// A fresh app data folder for one test, and the system started on it as Program.Main does.
    /// </summary>
    public sealed class TestSystem : IDisposable
    {
        public TestSystem(bool start = true)
        {
            // A fresh GUID per test keeps leftovers from one run out of the next.
            AppData = Path.Combine(Path.GetTempPath(), "quarorio-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppData);
            // The variable is set before CPSystem is built.
            Environment.SetEnvironmentVariable(SoftwareSuiteEnvironment.AppDataVariable, AppData);
            System = new CPSystem();
            if (start)
                System.Start();
        }

        public string AppData { get; private set; }

        public CPSystem System { get; private set; }

        /// <summary>
        /// Creates any missing folders under the app data folder and returns the full path.
        /// </summary>
        public string WriteFile(string relativePath, string content)
        {
            string path = Path.Combine(AppData, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Polls the condition until it holds or the time is up; gives its last answer.
        /// </summary>
        public static bool Wait(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(20);
            // The condition is checked once more after the last sleep, so a success right at the
            // deadline still counts.
            return condition();
        }

        public void Dispose()
        {
            System.Shutdown();
            Environment.SetEnvironmentVariable(SoftwareSuiteEnvironment.AppDataVariable, null);
            try
            {
                // A folder still held open is left behind instead of failing the test.
                Directory.Delete(AppData, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
