using System;
using System.IO;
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
            AppData = Path.Combine(Path.GetTempPath(), "quarorio-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable(SoftwareSuiteEnvironment.AppDataVariable, AppData);
            System = new CPSystem();
            if (start)
                System.Start();
        }

        public string AppData { get; private set; }

        public CPSystem System { get; private set; }

        public string WriteFile(string relativePath, string content)
        {
            string path = Path.Combine(AppData, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            System.Shutdown();
            Environment.SetEnvironmentVariable(SoftwareSuiteEnvironment.AppDataVariable, null);
            try
            {
                Directory.Delete(AppData, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
