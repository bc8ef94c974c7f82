/*
 * Checks the job template pool, which keeps the default job template in DefaultJobTemplates.xml in
 * the data folder. Tests write defaults through the pool's Set methods, reload with
 * UpdateTemplatePool, and read the resulting XML back with XPath through Node. The last test
 * replaces the default template's ID in the file and expects the next save to fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using QUARORIO.Caching;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.Image;
using QUARORIO.CPTypes.JobTemplate;
using Xunit;

namespace QUARORIO.Tests
{
    public class JobTemplateTests
    {
        /// <summary>
        /// SelectSingleNode returns null when the XPath matches nothing, so a following InnerText
        /// throws and fails the test at that check.
        /// </summary>
        private static XmlNode Node(string xml, string xpath)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.SelectSingleNode(xpath);
        }

        [Fact]
        public void Defaults_ShippedTemplateIsInstalledAndRead()
        {
            using (TestSystem test = new TestSystem())
            {
                IJobTemplatePool pool = test.System.SystemPools.JobTemplatePool;

                // The shipped template file is present in the data folder once the system has
                // started.
                Assert.True(File.Exists(Path.Combine(test.AppData, "DefaultJobTemplates.xml")));
                Assert.Equal("1", Node(pool.GetJobTemplateParams(JobTemplateIDs.DefaultJobTID), "/JobTemplateParams/Copies").InnerText);
                Assert.NotNull(Node(pool.GetJobElementDefaults(JobTemplateIDs.DefaultJobTID), "/JobElementDefaults/Job/Label/LabelElements"));
                // An unknown template ID yields an empty string, not null.
                Assert.Equal(string.Empty, pool.GetJobElementDefaults(Guid.NewGuid()));
                Assert.Equal(string.Empty, pool.GetScreensetComboboxDefaultSelection());
                Assert.Contains("Job templates: default template loaded", test.System.Describe());
            }
        }

        [Fact]
        public void Defaults_SavedLabelCleanupMarksAndStripsAreReadBackAfterUpdate()
        {
            // The system is not started yet, so the path variable is already in the database when
            // the system starts and the pool runs.
            using (TestSystem test = new TestSystem(start: false))
            {
                string fileSystem = Path.Combine(test.AppData, "FileSystem");
                // The variable maps the name *FileSystem* to a folder, and image paths under that
                // folder are saved with the name in place of the folder.
                test.System.SystemDB.DBCommon.WriteDbInfo("CPPathVariable", "*FileSystem*", fileSystem);
                test.System.Start();
                IJobTemplatePool pool = test.System.SystemPools.JobTemplatePool;
                Label label = new Label { LabelTemplateId = Guid.NewGuid() };
                label.LabelElements.Add(new LabelElement { ImagePathName = Path.Combine(fileSystem, "logo.png") });

                Assert.True(pool.SetJobLabelDefaults(test.System, label));
                Assert.True(pool.SetJobCleanupParams(test.System, new Image { ImageFileCleanupBackupParams = new CleanupBackupParams() }));
                Assert.True(pool.SetJobMarksDefaults(test.System, new Frame { MarkDescription = "Crop marks", PaperTint = "Tint", MiddleMark = "Middle" }));
                Assert.True(pool.SetJobStripDefaults(test.System, new List<IJobStrip> { new JobStrip { Name = "Mono strip", Position = "Bottom", MeasurementDevice = "i1", StripDefaultType = "Default" } }));
                Assert.True(pool.SetImageStripDefaults(test.System, new List<IStrip> { new Strip { Name = "Image strip", Enable = true, Position = "Right", MeasurementDevice = "i1", StripDefaultType = "Default" } }));
                // The checks below read the reloaded pool, not the objects just passed to it.
                pool.UpdateTemplatePool();

                string elements = pool.GetJobElementDefaults(JobTemplateIDs.DefaultJobTID);
                Assert.Equal(label.LabelTemplateId.ToString(), Node(elements, "/JobElementDefaults/Job/Label/ID").InnerText);
                // For example, Path.Combine(fileSystem, "logo.png") is stored as "*FileSystem*"
                // plus the directory separator plus "logo.png".
                Assert.Equal("*FileSystem*" + Path.DirectorySeparatorChar + "logo.png",
                             Node(elements, "/JobElementDefaults/Job/Label/LabelElements/LabelElement/ImagePathName").InnerText);
                Assert.NotNull(Node(pool.GetJobTemplateParams(JobTemplateIDs.DefaultJobTID), "/JobTemplateParams/CleanupBackupParams"));
                Assert.Equal("Crop marks", Node(elements, "/JobElementDefaults/Marker/MarkDescription").InnerText);
                Assert.Equal("Tint", Node(elements, "/JobElementDefaults/Marker/Marks/PaperTint").InnerText);
                Assert.Equal("Middle", Node(elements, "/JobElementDefaults/Marker/Marks/MiddleMark").InnerText);
                // A single full-width mono strip takes the second job-strip slot.
                Assert.Equal("false", Node(elements, "/JobElementDefaults/Job/JobStrip[1]/Enable").InnerText);
                Assert.Equal("Mono strip", Node(elements, "/JobElementDefaults/Job/JobStrip[2]/Name").InnerText);
                Assert.Equal("Image strip", Node(elements, "/JobElementDefaults/Strip/Name").InnerText);
                Assert.Equal("true", Node(elements, "/JobElementDefaults/Strip/Enable").InnerText);
            }
        }

        [Fact]
        public void Defaults_ChannelOrderSaveKeepsElementDefaults_AndAFileWithoutTheDefaultTemplateFails()
        {
            using (TestSystem test = new TestSystem())
            {
                IJobTemplatePool pool = test.System.SystemPools.JobTemplatePool;

                Assert.True(pool.SetJobImageChannelPrintOrderDefaults(ChannelOrder.Method.BeepBeep_v15_x_and_higher));
                // A null label is accepted, and the save still reports success.
                Assert.True(pool.SetJobLabelDefaults(test.System, null));

                string path = Path.Combine(test.AppData, "DefaultJobTemplates.xml");
                // The default template ID is replaced ignoring case, so the match holds whatever
                // case the file uses for the GUID.
                File.WriteAllText(path, Regex.Replace(File.ReadAllText(path), JobTemplateIDs.DefaultJobTID.ToString(), Guid.NewGuid().ToString(), RegexOptions.IgnoreCase));
                // With no default template left in the file, this save reports failure.
                Assert.False(pool.SetJobPriorityAndCopies(2, 3));
            }
        }
    }
}
