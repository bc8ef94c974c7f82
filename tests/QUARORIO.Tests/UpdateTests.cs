/*
 * xUnit tests that drive the update and import code against a fresh TestSystem per test. They
 * cover the update-entry pool's storage, lookup, removal and reads during concurrent removal. They
 * also cover the import installer's preview and install of exported paper types, calibration sets
 * and standards, and the file installer replacing a spot colour detail's file. The last two tests
 * cover validation of found updates and the search of a downloaded container folder. Static
 * helpers build unsaved entities and export them as package files into the test's Import folder,
 * and the tests feed those files back through the installers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BasicTools.Logging;
using CPTools.Pools.Pools;
using CPTools.Pools.Updates;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.Localized.Resources.Properties;
using Xunit;

namespace QUARORIO.Tests
{
    /// <summary>
    /// Tests share no state; each builds its entities through the helpers below, so IDs are new
    /// Guids unless one is passed in to copy an existing entity.
    /// </summary>
    public class UpdateTests
    {
        /// <summary>
        /// A paper type in A4, not saved.
        /// </summary>
        private static PaperTypeClass Media(TestSystem test, string name, string version, Guid? id = null)
        {
            // First throws InvalidOperationException when no size is named A4, so every helper
            // that builds a paper type relies on the test system's paper pool holding that size.
            PaperSizeSettings a4 = test.System.SystemPools.PaperPool.GetAllPaperSizeSettings().First(s => s.Name == "A4");
            // Passing an existing id builds a second copy of a stored paper type under another
            // name or version, which the preview tests use to get a Reinstall and a
            // conflicting-name entry.
            PaperTypeClass media = new PaperTypeClass { ID = id ?? Guid.NewGuid(), OrgPaperName = name, InstallationVersion = version };
            // The A4 size is keyed by its own ID; it is what later appears as the paper type's
            // size dependency in the tooltips the tests check.
            media.Sizes.Add(a4.ID, a4);
            return media;
        }

        /// <summary>
        /// An activated calibration set for the Epson P9500 and the paper type, not saved.
        /// </summary>
        private static CaliContainer Cali(string name, Guid paper)
        {
            // The paper Guid ties the set to the paper type, which the tooltips later list as the
            // set's media dependency.
            CaliContainer cali = CaliContainerTests.Set(Guid.NewGuid(), "Activated", "", "", null, paper);
            cali.Name = name;
            cali.InstallationVersion = "1";
            // Only the first binding gets the printer type.
            cali.Bindings[0].PrinterType = PrinterTypeTests.P9500;
            return cali;
        }

        /// <summary>
        /// A standard with one detail of the calibration set, not saved.
        /// </summary>
        private static Standard Std(TestSystem test, string name, Guid cali)
        {
            Standard std = new Standard { ID = Guid.NewGuid(), Name = name, InstallationVersion = "1" };
            // AddNewDetail returns the new detail, whose default calibration set is pointed at
            // cali; the ID need not exist in the pool, as the orphan standard in the validation
            // test shows with a random Guid.
            std.AddNewDetail(test.System.SystemPools.CaliContainers).DefaultCaliContainerID = cali;
            return std;
        }

        /// <summary>
        /// Exports the entity through the system's engine into Import/file.
        /// </summary>
        private static string Export(TestSystem test, object entity, string file)
        {
            IExportImportEngine engine = test.System.ExportImportEngine;
            IExportImportTask task;
            // The entity's runtime type picks the export task; anything that is neither a paper
            // type nor a calibration set is cast to Standard, so other types throw
            // InvalidCastException.
            if (entity is PaperTypeClass)
            {
                IExportImportMedia media = engine.CreateExportImportMedia();
                media.Media = (PaperTypeClass)entity;
                task = media;
            }
            else if (entity is CaliContainer)
            {
                IExportImportCaliSets cali = engine.CreateExportImportCaliSets();
                cali.CaliContainer = (CaliContainer)entity;
                task = cali;
            }
            else
            {
                IExportImportStandard std = engine.CreateExportImportStandard();
                std.Standards.Add((Standard)entity);
                task = std;
            }

            // Every export goes to AppData/Import, the folder the preview test later scans, so the
            // files of one test land side by side; the returned full path is what tests put in
            // ReferencedFiles.
            task.FileName = new FileInfo(Path.Combine(test.AppData, "Import", file));
            task.Export();
            Assert.True(task.FileName.Exists);
            return task.FileName.FullName;
        }

        private static SelectUpdatesDialogItem Entry(List<SelectUpdatesDialogItem> items, Guid entity)
        {
            // Single throws when no entry or more than one entry has the entity ID, so each lookup
            // also checks that there is exactly one item per entity.
            return items.Single(i => i.EntityId == entity);
        }

        [Fact]
        public void UpdateEntries_AreStored_ReadAsPending_Installed_AndRemoved_AndLookedUpByTheirSource()
        {
            using (TestSystem test = new TestSystem())
            {
                IEntityUpdateItemPool pool = test.System.EntityUpdateItemPool;
                Guid entity = Guid.NewGuid();
                // Stores a new printer entry; UpdateEntityUpdateItemPool returns true when the
                // store succeeds.
                SelectUpdatesDialogItem item = pool.CreateEntityUpdateItem(entity, UpdateDataType.Printer);
                Assert.True(pool.UpdateEntityUpdateItemPool(item));

                // Creating again for the same entity and data type must return the stored
                // instance, while another data type must give a separate item.
                Assert.Same(item, pool.CreateEntityUpdateItem(entity, UpdateDataType.Printer));
                Assert.NotSame(item, pool.CreateEntityUpdateItem(entity, UpdateDataType.ColorSet));
                // The new, not yet installed item must be the only pending entry.
                Assert.Same(item, pool.GetPendingEntityUpdateItems(false).Single());
                // A folder named after the item's Id under the update-data folder stands for its
                // downloaded data; storing the item as Installed is expected to delete that
                // folder.
                string folder = Directory.CreateDirectory(Path.Combine(test.AppData, SelectUpdatesDialogItem.UpdateDataFolder, item.Id.ToString())).FullName;
                item.InstallationState = InstallationState.Installed;
                Assert.True(pool.UpdateEntityUpdateItemPool(item));
                Assert.False(Directory.Exists(folder));
                Assert.Empty(pool.GetPendingEntityUpdateItems(true));
                // The system description reports the total entry count and the pending count, here
                // one entry with none pending.
                Assert.Contains("Update entries: 1, 0 pending", test.System.Describe());
                // A second pool built over the same database entity set must hand back the very
                // same object, not an equal copy.
                Assert.Same(item, new EntityUpdateItemPool(test.System.SystemDB.Entities.EntityUpdateItem).GetEntityUpdateItem(item.Id));

                // Removal returns true once; the second call on the same item returns false and
                // the lookup gives null.
                Assert.True(pool.RemoveEntityUpdateItem(item));
                Assert.Null(pool.GetEntityUpdateItem(item.Id));
                Assert.False(pool.RemoveEntityUpdateItem(item));

                // The open colour checks read the pool while another thread changes it.
                for (int i = 0; i < 50; i++)
                {
                    pool.UpdateEntityUpdateItemPool(pool.CreateEntityUpdateItem(Guid.NewGuid(), UpdateDataType.Printer));
                }
                // The writer removes the first entry twenty times; with fifty stored, the list
                // never runs empty, so index 0 always exists.
                Thread writer = new Thread(() =>
                {
                    for (int i = 0; i < 20; i++)
                    {
                        pool.RemoveEntityUpdateItem(pool.GetAllEntityUpdateItems()[0]);
                    }
                });
                writer.Start();
                // The main thread keeps reading while the writer runs; a random paper Guid matches
                // nothing, so the check must return false, and any exception from the changing
                // collection fails the test.
                while (writer.IsAlive)
                {
                    Assert.False(((EntityUpdateItemPool)pool).IsUninstalledOpenColorItemPaperAvaliable(Guid.NewGuid()));
                }
            }
        }

        [Fact]
        public void ImportPreview_GivesEachExportedEntity_ItsUpdateTypeAndDependencies_AndFlagsAConflictingName()
        {
            using (TestSystem test = new TestSystem())
            {
                PaperTypeClass media = Media(test, "Gloss", "1"), plain = Media(test, "Plain", "1");
                // Both paper types are saved at version "1" before any export.
                Assert.True(test.System.SystemPools.PaperPool.UpdatePapers(new List<PaperTypeClass> { media, plain }));
                CaliContainer cali = Cali("Gloss set", media.ID);
                Assert.True(test.System.SystemPools.CaliContainers.Set(cali).Succeeded);
                Standard std = Std(test, "ISO Coated", cali.ID);
                // Same ID as the saved Gloss but version "2", so its entry is expected to be
                // Reinstall with that version.
                Export(test, Media(test, "Gloss", "2", media.ID), "gloss.media");
                // Same ID as the saved Plain but a new name, which the preview must flag as
                // invalid with a conflicting-name error.
                Export(test, Media(test, "Renamed", "1", plain.ID), "plain.media");
                // The stored calibration set is exported unchanged, so its entry must be
                // AllIdentical.
                Export(test, test.System.SystemPools.CaliContainers.Get(cali.ID), "gloss.caliSet");
                // The standard is never saved, so its detail must come out as InstallNew.
                Export(test, std, "iso.standard");
                // A file with a standard's extension but no package content must give a
                // CannotBeImported entry named after the file.
                test.WriteFile("Import/broken.standard", "no package");

                UpdateImportInstaller installer = new UpdateImportInstaller(test.System.FileLoadServiceEnv);
                List<string> files = installer.ColllectAllExportedEntities(Path.Combine(test.AppData, "Import"));
                float done = 0;
                // done is a progress accumulator passed by reference, with the file count as the
                // total.
                List<SelectUpdatesDialogItem> items = installer.CreateImportItems(null, files, ref done, files.Count);

                // Five entries: one per file, the standard contributing a single entry for its
                // single detail.
                Assert.Equal(5, items.Count);
                Assert.Equal(EntityUpdateType.Reinstall, Entry(items, media.ID).UpdateType);
                Assert.Equal("2", Entry(items, media.ID).Version);
                Assert.Contains(string.Format(Resources.FileLoadServiceFile_DependenciesNameSize, "A4"), Entry(items, media.ID).DependenciesTooltip);
                Assert.Equal(EntityUpdateType.Invalid, Entry(items, plain.ID).UpdateType);
                Assert.Equal(Resources.FileLoadServiceFileBase_ConflictingName, Entry(items, plain.ID).ErrorMessage);
                Assert.Equal(EntityUpdateType.AllIdentical, Entry(items, cali.ID).UpdateType);
                Assert.Contains(string.Format(Resources.FileLoadServiceFile_DependenciesNameMedia, "Gloss"), Entry(items, cali.ID).DependenciesTooltip);
                // Standards are listed per detail, so the entry's EntityId is the detail's ID and
                // its type StandardDetail.
                SelectUpdatesDialogItem detail = Entry(items, std.GetDetails()[0].ID);
                Assert.Equal(EntityType.StandardDetail, detail.EntityType);
                Assert.Equal(EntityUpdateType.InstallNew, detail.UpdateType);
                Assert.Contains(string.Format(Resources.FileLoadServiceFile_DependenciesNameCaliSet, "Gloss set"), detail.DependenciesTooltip);
                SelectUpdatesDialogItem broken = items.Single(i => i.EntityName == "broken.standard");
                Assert.Equal(EntityUpdateType.CannotBeImported, broken.UpdateType);
                Assert.Equal(string.Format(Resources.ExportImport_InvalidPackage, "broken.standard"), broken.ErrorMessage);
            }
        }

        [Fact]
        public void InstallingImportEntries_SavesMediaThenCalibrationSetThenStandard_WithTheirFiles_AndSkipsTheSameVersion()
        {
            using (TestSystem test = new TestSystem())
            {
                PaperTypeClass media = Media(test, "Gloss", "1");
                CaliContainer cali = Cali("Gloss set", media.ID);
                // The relative profile path is written before export so the package carries the
                // file; it is deleted afterwards, so the final check that it reads "icc" proves
                // the install restored it.
                cali.PrinterICC = "Profiles/gloss.icc";
                string profile = test.WriteFile(cali.PrinterICC, "icc");
                Standard std = Std(test, "ISO Coated", cali.ID);
                List<string> files = new List<string> { Export(test, media, "gloss.media"), Export(test, cali, "gloss.caliset"), Export(test, std, "iso.standard") };
                File.Delete(profile);

                UpdateImportInstaller installer = new UpdateImportInstaller(test.System.FileLoadServiceEnv);
                float found = 0;
                List<SelectUpdatesDialogItem> items = installer.CreateImportItems(null, files, ref found, files.Count);
                // Nothing was saved, so every entry must be InstallNew.
                Assert.All(items, i => Assert.Equal(EntityUpdateType.InstallNew, i.UpdateType));
                // Reversing puts the standard first and the paper type last, so the install
                // succeeds only if the installer itself saves media, then calibration set, then
                // standard.
                items.Reverse();
                double done = 0;
                installer.InstallImportItems(items, null, ref done);

                // Each installed entry must be stored in the update pool as Installed.
                Assert.All(items, i => Assert.Equal(InstallationState.Installed, test.System.EntityUpdateItemPool.GetEntityUpdateItem(i.Id).InstallationState));
                Assert.Equal("Gloss", test.System.SystemPools.PaperPool.GetPaperType(media.ID).Name);
                Assert.Equal("1", test.System.SystemPools.CaliContainers.Get(cali.ID).InstallationVersion);
                Assert.Equal(cali.ID, test.System.SystemPools.StdPool.GetStandard(std.ID).GetDetails().Single().DefaultCaliContainerID);
                Assert.Equal("icc", File.ReadAllText(profile));

                PaperTypeClass renamed = Media(test, "Gloss", "1", media.ID);
                renamed.NewPaperName = "Gloss renamed";
                // The stored paper type is renamed locally while keeping version "1".
                Assert.True(test.System.SystemPools.PaperPool.UpdatePapers(new List<PaperTypeClass> { renamed }));
                // Reinstalling the same version-"1" media entry is expected to be skipped, leaving
                // the local name in place.
                installer.InstallImportItems(items.Where(i => i.EntityId == media.ID).ToList(), null, ref done);
                Assert.Equal("Gloss renamed", test.System.SystemPools.PaperPool.GetPaperType(media.ID).Name);
            }
        }

        [Fact]
        public void InstallingUpdateFiles_ReplacesTheOldCopy_ActivatesTheSpotColour_AndLogsTheSummary()
        {
            using (TestSystem test = new TestSystem())
            {
                CaliContainer cali = CaliContainerTests.Set(Guid.NewGuid(), "Activated", "", "");
                // The calibration set is saved first so the spot colour details can reference it.
                Assert.True(test.System.SystemPools.CaliContainers.Set(cali).Succeeded);
                SpotColorPool spots = (SpotColorPool)test.System.SystemPools.SpotColorPool;
                SpotColor red = spots.CreateSpotColor();
                red.Name = "Red";
                SpotColorDetail updated = red.GetFirstDetail(), lost = red.AddNewDetail(test.System.SystemPools.CaliContainers);
                // Every detail points at the set and starts not activated, so a later activation
                // shows which detail the installer handled.
                foreach (SpotColorDetail detail in red.GetDetails())
                {
                    detail.CaliContainerID = cali.ID;
                    detail.ActivationStatus = ActivationStatus.NotActivated;
                }
                updated.InputPath = test.WriteFile("Spots/red.gmx", "old");
                // The lost detail's file path is never written, so its file is missing.
                lost.InputPath = Path.Combine(test.AppData, "Spots", "lost.gmx");
                Assert.True(spots.UpdateSpotColorPool(red));
                SelectUpdatesDialogItem update = new SelectUpdatesDialogItem { Id = Guid.NewGuid(), EntityId = updated.ID, EntityType = EntityType.SpotColorDetail };
                // The new file sits under Updates, then the item's Id, then the same relative path
                // as the detail's file; Updates is the root passed to the installer below.
                update.ReferencedFiles.Add(test.WriteFile("Updates/" + update.Id + "/Spots/red.gmx", "new"));
                // This entry has no referenced files.
                SelectUpdatesDialogItem missing = new SelectUpdatesDialogItem { Id = Guid.NewGuid(), EntityId = lost.ID, EntityType = EntityType.SpotColorDetail };

                UpdateFileInstaller installer = new UpdateFileInstaller(Path.Combine(test.AppData, "Updates"), test.System.FileLoadServiceEnv);
                double done = 0;
                // The event callback ignores everything; 2 is the item count used for progress.
                string error = installer.InstallFileUpdates(new List<SelectUpdatesDialogItem> { update, missing }, (s, e) => { }, ref done, 2);

                // The returned error stays empty although one entry fails; that failure is
                // recorded on the entry itself.
                Assert.Equal(string.Empty, error);
                Assert.Equal("new", File.ReadAllText(updated.InputPath));
                Assert.Equal(ActivationStatus.Activated, spots.GetDetail(updated.ID).ActivationStatus);
                // After installing, the update entry moves to History.
                Assert.Equal(InstallationState.History, test.System.EntityUpdateItemPool.GetEntityUpdateItem(update.Id).InstallationState);
                Assert.Equal(EntityUpdateType.Invalid, missing.UpdateType);
                Assert.Contains(lost.InputPath, missing.ErrorMessage);
                Assert.NotEqual(ActivationStatus.Activated, spots.GetDetail(lost.ID).ActivationStatus);
                // The log file must hold the summary message formatted with the arguments 0, 0 and
                // 1.
                Assert.Contains(string.Format(Resources.ApplicationEvent_FileLoadServiceUpdatesSummary, 0, 0, 1), File.ReadAllText(Log.FilePath));
            }
        }

        [Fact]
        public void ValidatingFoundUpdates_GivesTooltipsAndUpdateTypes_AndAMissingDependencyAnError()
        {
            using (TestSystem test = new TestSystem())
            {
                PaperTypeClass media = Media(test, "Gloss", "1");
                CaliContainer cali = Cali("Gloss set", media.ID);
                Standard std = Std(test, "ISO Coated", cali.ID), orphan = Std(test, "Orphan", Guid.NewGuid());
                List<SelectUpdatesDialogItem> items = new List<SelectUpdatesDialogItem>();
                // Dependents come before their dependencies here; the first entry afterwards is
                // Media, so validation must reorder the list.
                foreach (object entity in new object[] { orphan, std, cali, media })
                {
                    // Each entry is a not yet installed update-file item whose single referenced
                    // file is its own export, named after the entry's Id.
                    SelectUpdatesDialogItem item = new SelectUpdatesDialogItem { Id = Guid.NewGuid(), Source = UpdateDataType.updateFileSource, InstallationState = InstallationState.NotInstalled };
                    item.EntityType = entity is Standard ? EntityType.StandardDetail : entity is CaliContainer ? EntityType.CalibrationSet : EntityType.Media;
                    // Standards are identified by their first detail's ID, the others by their own
                    // ID.
                    item.EntityId = entity is Standard ? ((Standard)entity).GetDetails()[0].ID : ((IEntity)entity).ID;
                    item.ReferencedFiles.Add(Export(test, entity, item.Id + ".export"));
                    items.Add(item);
                }

                // None of these entities is saved, and the orphan's calibration ID is a random
                // Guid that matches nothing.
                new UpdateValidation(test.System.FileLoadServiceEnv).ValidateFoundUpdates(items);

                Assert.Equal(EntityType.Media, items[0].EntityType);
                Assert.Contains(string.Format(Resources.FileLoadServiceFile_DependenciesNameSize, "A4"), Entry(items, media.ID).DependenciesTooltip);
                Assert.Contains(string.Format(Resources.FileLoadServiceFile_DependenciesNameMedia, "Gloss"), Entry(items, cali.ID).DependenciesTooltip);
                Assert.Contains(string.Format(Resources.FileLoadServiceFile_DependenciesNameCaliSet, "Gloss set"), Entry(items, std.GetDetails()[0].ID).DependenciesTooltip);
                Assert.All(new[] { media.ID, cali.ID, std.GetDetails()[0].ID }, id => Assert.Equal(EntityUpdateType.InstallNew, Entry(items, id).UpdateType));
                SelectUpdatesDialogItem failed = Entry(items, orphan.GetDetails()[0].ID);
                Assert.Equal(Resources.SelectUpdatesDialogController_DependencieMissing, failed.DependenciesTooltip);
                Assert.Equal(EntityUpdateType.Invalid, failed.UpdateType);
                Assert.Equal(Resources.FileLoadService_FileEntityReferenceMissing, failed.ErrorMessage);
                // Validation must have stored all four entries in the update pool.
                Assert.Equal(4, test.System.EntityUpdateItemPool.GetAllEntityUpdateItems().Count);
            }
        }

        [Fact]
        public void ADownloadedContainer_IsLinkedToItsTicket_AndAnEmptyOneGivesThePlaceholder()
        {
            using (TestSystem test = new TestSystem())
            {
                PaperTypeClass media = Media(test, "Gloss", "1");
                // The search folder is the Import folder holding the exported paper type.
                string folder = Path.GetDirectoryName(Export(test, media, "gloss.media"));
                DTOCoZoneContainerTicket ticket = new DTOCoZoneContainerTicket { ID = Guid.NewGuid(), Name = "Gloss", AccountName = "Lab", Version = "1", ContainerType = "Media" };
                FileLoadServiceFileContainer container = new FileLoadServiceFileContainer(test.System.FileLoadServiceEnv);

                // A match links both ways: the item gets the ticket ID and account name, and the
                // ticket gets the item's Id.
                SearchForUpdateResult found = container.SearchForUpdates(folder, ticket);
                // An empty folder with a Created calibration-set ticket must give one FromOnline
                // placeholder and a download-failed message, and the placeholder is stored in the
                // pool like a found item.
                SearchForUpdateResult empty = container.SearchForUpdates(Directory.CreateDirectory(Path.Combine(test.AppData, "Empty")).FullName,
                    new DTOCoZoneContainerTicket { ID = Guid.NewGuid(), ContainerType = "CalibrationSet", State = JobTicketState.Created });

                SelectUpdatesDialogItem item = found.Items.Single();
                Assert.Equal(ActionResult.Succeeded, found.ActionResult);
                Assert.Equal(media.ID, item.EntityId);
                Assert.Equal(ticket.ID, item.CoZoneTicketId);
                Assert.Equal(item.Id, ticket.SelectUpdateDialogItem);
                Assert.Equal("Lab", item.Account);
                Assert.Same(item, test.System.EntityUpdateItemPool.GetEntityUpdateItem(item.Id));
                SelectUpdatesDialogItem placeholder = empty.Items.Single();
                Assert.Equal(Resources.FileLoadServiceFile_DownloadFailed, empty.ErrorMessage);
                Assert.Equal(EntityUpdateType.FromOnline, placeholder.UpdateType);
                Assert.Equal(EntityType.CalibrationSet, placeholder.EntityType);
                Assert.Same(placeholder, test.System.EntityUpdateItemPool.GetEntityUpdateItem(placeholder.Id));
            }
        }
    }
}
