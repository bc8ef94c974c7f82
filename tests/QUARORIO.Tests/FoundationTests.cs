using System;
using System.IO;
using System.Linq;
using BasicTools.Logging;
using CPTools.Pools.Updates;
using QUARORIO.Layers.ChannelParser;
using Xunit;

namespace QUARORIO.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void Start_PrintsWhatItLoadedAndEndsOnClosedInput()
        {
            using (new TestSystem(start: false))
            {
                TextWriter oldOut = Console.Out;
                TextReader oldIn = Console.In;
                StringWriter output = new StringWriter();
                try
                {
                    Console.SetOut(output);
                    Console.SetIn(new StringReader(string.Empty));
                    Program.Main();
                }
                finally
                {
                    Console.SetOut(oldOut);
                    Console.SetIn(oldIn);
                }
                Assert.Contains("Database", output.ToString());
                Assert.Contains("Press Enter", output.ToString());
            }
        }

        [Fact]
        public void ChannelReader_ReadsManagedAndUnmanagedChannels()
        {
            using (TestSystem test = new TestSystem())
            {
                test.WriteFile(@"ExternalFiles/115411d9-76ab-4a4e-b545-9cc8b5b731b8.map", "devm::Cyan\r\ndevm::Magenta\r\ndevu::Varnish\r\n\r\nno scope\r\ndevu::White::2\r\n");

                ChannelReader reader = new ChannelReader();
                Assert.True(reader.ReadChannelFile());
                Assert.Equal(new[] { "Cyan", "Magenta" }, reader.ManagedChannels());
                Assert.Equal(new[] { "Varnish", "White::2" }, reader.UnmanagedChannels());
                Assert.Null(reader.ManagedChannel(2));
            }
        }

        [Fact]
        public void ChannelReader_UnknownPrefixOrMissingFileFails()
        {
            using (TestSystem test = new TestSystem())
            {
                Assert.False(new ChannelReader().ReadChannelFile());

                test.WriteFile(@"ExternalFiles/115411d9-76ab-4a4e-b545-9cc8b5b731b8.map", "devm::Cyan\r\nxyz::Black\r\ndevm::Yellow\r\n");
                ChannelReader reader = new ChannelReader();
                Assert.False(reader.ReadChannelFile());
                Assert.Equal(new[] { "Cyan" }, reader.ManagedChannels());
                Assert.Contains("invalid channel map file format", File.ReadAllText(Log.FilePath));
            }
        }

        [Fact]
        public void UploadFolder_CreateFindAndDeleteFiles()
        {
            using (new TestSystem())
            {
                string first = UploadFolderManager.CreateLocalFilePath("container-1.zip");
                string second = UploadFolderManager.CreateLocalFilePath("container-2.zip");
                File.WriteAllText(first, "1");
                File.WriteAllText(second, "2");

                Assert.Equal(first, UploadFolderManager.GetLocalFilePath("container-1"));

                UploadFolderManager.DeleteLocalTempFile(Path.GetFileName(Path.GetDirectoryName(first)));
                UploadFolderManager.DeleteLocalTempFile("container-1");
                Assert.False(File.Exists(first));
                Assert.True(File.Exists(second));
                Assert.Equal(string.Empty, UploadFolderManager.GetLocalFilePath("container-1"));
            }
        }
    }
}
