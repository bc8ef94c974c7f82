/*
 * Covers the start-up and storage basics. These are the console program's start, and a restart on
 * the same data folder that finds the saved paper, remote site, printer-type status and mail
 * server. They also cover the channel map reader and the upload folder's files. Most tests run
 * inside a started TestSystem. The first test starts none, because Program.Main starts its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BasicTools.Logging;
using CPTools.Pools.Updates;
using QUARORIO.CP.Printer;
using QUARORIO.CP.SystemImpl;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.RemoteProofing;
using QUARORIO.Db;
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
                // Console output and input are swapped for the run and restored in finally, so a
                // failure in Main does not leave the test runner's console redirected.
                TextWriter oldOut = Console.Out;
                TextReader oldIn = Console.In;
                StringWriter output = new StringWriter();
                try
                {
                    Console.SetOut(output);
                    // An empty reader reaches end of input at once, which lets Main finish instead
                    // of waiting for Enter.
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
        public void Database_ARestartOnTheSameFolderFindsWhatWasSaved()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid paper = Guid.NewGuid();
                Guid site = Guid.NewGuid();
                Assert.True(test.System.SystemPools.PaperPool.AddPaper("Proof Semimatt", paper, Guid.NewGuid()));
                Assert.True(test.System.RemoteSitePool.UpdateRemoteSitePool(new QUARORIORemoteSite { ID = site, Name = "Hamburg" }).Succeeded);
                // The status is changed on the object the pool returns, then saved by printer type
                // ID.
                test.System.SystemPools.PrinterTypePool.GetTypeSettingsForPrinter(PrinterTypeTests.Z9).ActivationStatus = ActivationStatus.Deactivated;
                Assert.True(test.System.SystemPools.PrinterTypePool.UpdateTypeSettingsForPrinter(new List<Guid> { PrinterTypeTests.Z9 }));
                // The mail settings save on a thread of their own.
                test.System.EmailSettings.SmtpServer = "smtp.example.org";
                string smtp = null;
                Assert.True(TestSystem.Wait(() => test.System.SystemDB.DBCommon.ReadDbInfo("ExportImport", "EmailSmtpServer", out smtp)));
                // The first system is shut down before the second one starts on the same folder.
                test.System.Shutdown();

                CPSystem second = new CPSystem();
                second.Start();
                try
                {
                    Assert.Equal("Proof Semimatt", second.SystemPools.PaperPool.GetPaperTypeName(paper));
                    Assert.Equal("Hamburg", second.RemoteSitePool.GetRemoteSite(site).Name);
                    Assert.Equal(ActivationStatus.Deactivated, second.SystemPools.PrinterTypePool.GetTypeSettingsForPrinter(PrinterTypeTests.Z9).ActivationStatus);
                    Assert.Equal("smtp.example.org", second.EmailSettings.SmtpServer);
                    // On this second start, StartIfNeeded returns null.
                    Assert.Null(PrinterTypePaperUpdateOnFirstStart.StartIfNeeded(second.SystemPools.PrinterTypePool, (IDbInfoDetails)second.SystemDB));
                    Assert.Contains("Database: " + Path.Combine(test.AppData, CPDatabase.DatabaseFileName), second.Describe());
                }
                finally
                {
                    // The shutdown sits in finally so that a failed assertion still shuts the
                    // second system down.
                    second.Shutdown();
                }
            }
        }

        [Fact]
        public void ChannelReader_ReadsManagedAndUnmanagedChannels()
        {
            using (TestSystem test = new TestSystem())
            {
                // devm lines become managed channels and devu lines unmanaged ones. Only the text
                // after the first "::" is kept, so "devu::White::2" yields "White::2". The empty
                // line and the line without a prefix are skipped without failing the read.
                test.WriteFile(@"ExternalFiles/115411d9-76ab-4a4e-b545-9cc8b5b731b8.map", "devm::Cyan\r\ndevm::Magenta\r\ndevu::Varnish\r\n\r\nno scope\r\ndevu::White::2\r\n");

                ChannelReader reader = new ChannelReader();
                Assert.True(reader.ReadChannelFile());
                Assert.Equal(new[] { "Cyan", "Magenta" }, reader.ManagedChannels());
                Assert.Equal(new[] { "Varnish", "White::2" }, reader.UnmanagedChannels());
                // There are two managed channels, and index 2 gives null rather than an exception.
                Assert.Null(reader.ManagedChannel(2));
            }
        }

        [Fact]
        public void ChannelReader_UnknownPrefixOrMissingFileFails()
        {
            using (TestSystem test = new TestSystem())
            {
                // With no map file present, the read returns false.
                Assert.False(new ChannelReader().ReadChannelFile());

                test.WriteFile(@"ExternalFiles/115411d9-76ab-4a4e-b545-9cc8b5b731b8.map", "devm::Cyan\r\nxyz::Black\r\ndevm::Yellow\r\n");
                ChannelReader reader = new ChannelReader();
                // An unknown prefix fails the read. Reading stops there, so Yellow after it is
                // missing, and the format error is written to the log.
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
                // Each created path lies in a folder of its own, which is why the folder name can
                // be passed to DeleteLocalTempFile below.
                string first = UploadFolderManager.CreateLocalFilePath("container-1.zip");
                string second = UploadFolderManager.CreateLocalFilePath("container-2.zip");
                File.WriteAllText(first, "1");
                File.WriteAllText(second, "2");

                // The lookup is by file name without its extension.
                Assert.Equal(first, UploadFolderManager.GetLocalFilePath("container-1"));

                UploadFolderManager.DeleteLocalTempFile(Path.GetFileName(Path.GetDirectoryName(first)));
                UploadFolderManager.DeleteLocalTempFile("container-1");
                Assert.False(File.Exists(first));
                Assert.True(File.Exists(second));
                // Once the file is gone, the lookup gives an empty string, not null.
                Assert.Equal(string.Empty, UploadFolderManager.GetLocalFilePath("container-1"));
            }
        }
    }
}
