/*
 * Covers the spot-colour pool and the caches over spot-colour database files. The pool keeps
 * job-bound colours, whose context is a job id, apart from library colours. Library queries only
 * see saved colours after LoadSpotColor reloads them. The set and colour caches answer from memory
 * until the file's last write time changes. Db3 builds the database files, and Execute runs each
 * statement with $p0, $p1 and so on bound from its arguments in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CPTools.Pools.Pools;
using Microsoft.Data.Sqlite;
using QUARORIO.Colors;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using Xunit;

namespace QUARORIO.Tests
{
    public class SpotColorTests
    {
        /// <summary>
        /// A spot-colour database with the sets given as name, calibrated flag and the gradations
        /// of its colours.
        /// </summary>
        private static string Db3(TestSystem test, params object[] sets)
        {
            string path = Path.Combine(test.AppData, "spots.db3");
            // Pooling is off so that disposing the connection releases the file, which later code
            // stamps with write times and deletes.
            using (SqliteConnection db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString()))
            {
                db.Open();
                Execute(db, Db3Connector.Schema);
                // The arguments come in triples of set name, calibrated flag and string array. A
                // count that is not a multiple of three runs past the end of the array.
                for (int i = 0; i < sets.Length; i += 3)
                {
                    Execute(db, "INSERT INTO SpotSets VALUES ($p0, $p1)", sets[i], sets[i + 1]);
                    // Each gradation becomes one Colors row of the set; a null gradation is stored
                    // as SQL NULL.
                    foreach (string gradation in (string[])sets[i + 2])
                        Execute(db, "INSERT INTO Colors VALUES ($p0, 'Colour', $p1)", sets[i], (object)gradation ?? DBNull.Value);
                }
            }
            return path;
        }

        private static void Execute(SqliteConnection db, string sql, params object[] values)
        {
            using (SqliteCommand command = db.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("$p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void JobSpotColours_AreKeptApartFromTheLibrary_AndKeptWhenTheLibraryIsEmpty()
        {
            using (TestSystem test = new TestSystem())
            {
                SpotColorPool pool = (SpotColorPool)test.System.SystemPools.SpotColorPool;
                Guid job = Guid.NewGuid();
                // An empty library gives null, not an empty list.
                Assert.Null(pool.Get());
                CaliContainer cali = CaliContainerTests.Set(Guid.NewGuid(), "Activated", "", "");
                Assert.True(test.System.SystemPools.CaliContainers.Set(cali).Succeeded);
                SpotColor jobRed = pool.CreateSpotColor();
                jobRed.Name = "Job Red";
                jobRed.ContextID = job;
                jobRed.GetFirstDetail().CaliContainerID = cali.ID;
                Assert.True(pool.UpdateSpotColorPool(jobRed));
                Guid jobDetail = jobRed.GetFirstDetail().ID;

                // The saved colour has a job context, so it stays out of the library list.
                // Guid.Empty asks for colours of every context, and the name lookup by context
                // ignores case.
                Assert.Null(pool.Get());
                Assert.Equal(jobRed.ID, pool.GetContextSpotColors(Guid.Empty).Single().ID);
                Assert.Equal(jobDetail, pool.GetDetail(jobDetail).ID);
                Assert.Equal(jobDetail, pool.GetDetailsByContext(job).Single().ID);
                Assert.Null(pool.GetSpotColorByName("Job Red"));
                Assert.Equal(jobRed.ID, pool.GetContextSpotColorByName("job red").ID);

                SpotColor red = pool.CreateSpotColor();
                red.Name = "Red";
                red.GetFirstDetail().CaliContainerID = cali.ID;
                red.GetFirstDetail().Creator = Standard.QUARORIOCreatorID;
                Assert.True(pool.UpdateSpotColorPool(red));
                // LoadSpotColor reloads the saved library colour so that Get and the printer
                // lookup can see it.
                pool.LoadSpotColor();

                Assert.Equal(red.ID, pool.Get().Single().ID);
                Assert.Equal(jobRed.ID, pool.GetContextSpotColors(Guid.Empty).Single().ID);
                // The printer comes from the calibration set on the colour's detail. An unknown
                // printer gives null.
                Assert.Equal(red.ID, pool.GetSpotColors(CaliContainerTests.Printer).Single().ID);
                Assert.Null(pool.GetSpotColors(Guid.NewGuid()));
                // A plain copy clears the creator, while the export copy, with true, keeps the
                // QUARORIO mark.
                Assert.Equal(Guid.Empty, pool.GetSpotColorCopy(red.ID, red.GetFirstDetail().ID, false).GetFirstDetail().Creator);
                Assert.True(pool.GetSpotColorCopy(red.ID, red.GetFirstDetail().ID, true).GetFirstDetail().IsQUARORIO);
                // Only the library colour's detail is counted; the job colour's detail is not.
                Assert.Contains("Spot colours: 1 details", test.System.Describe());

                // Removing by job id and reloading leaves no context colours, and the library
                // colour stays.
                Assert.True(pool.RemoveContextSpotColorsByContextID(job));
                pool.LoadSpotColor();
                Assert.Null(pool.GetContextSpotColors(Guid.Empty));
                Assert.Equal(red.ID, pool.Get().Single().ID);
            }
        }

        [Fact]
        public void SpotCaches_KeepTheirAnswer_UntilTheFileIsWritten()
        {
            using (TestSystem test = new TestSystem())
            {
                string file = Db3(test, "Set A", 1, new string[0], "Set B", 0, new string[0]);
                // A fixed stamp lets the test put back exactly the same write time after changing
                // the file.
                DateTime written = new DateTime(2020, 1, 1, 12, 0, 0);
                File.SetLastWriteTime(file, written);
                ISpotSetCache sets = test.System.SpotSetCache;
                ISpotColorCache colours = test.System.SpotColorCache;
                List<ColorItem> list = new List<ColorItem> { new ColorItem() };
                colours.SaveListToCache(file, "Set A", list);

                Assert.True(sets.IsSpotSetCalibrated(file, "Set A"));
                Assert.False(sets.IsSpotSetCalibrated(file, "Set B"));
                // A set that is missing from the file counts as not calibrated.
                Assert.False(sets.IsSpotSetCalibrated(file, "Set C"));
                using (SqliteConnection db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString()))
                {
                    db.Open();
                    Execute(db, "UPDATE SpotSets SET Calibrated = 0");
                }
                // The content changed but the stamp is restored, so both caches still give their
                // stored answers, the same list instance included.
                File.SetLastWriteTime(file, written);
                Assert.True(sets.IsSpotSetCalibrated(file, "Set A"));
                Assert.Same(list, colours.GetListFromCache(file, "Set A"));

                // A new write time makes the set cache read the file again and makes the colour
                // cache drop its list.
                File.SetLastWriteTime(file, written.AddMinutes(1));
                Assert.False(sets.IsSpotSetCalibrated(file, "Set A"));
                Assert.Null(colours.GetListFromCache(file, "Set A"));
            }
        }

        [Fact]
        public void EachSpotSet_GetsTheGradationItsFileHolds()
        {
            using (TestSystem test = new TestSystem())
            {
                // "One" repeats a single value, "Two" has two values, "Some" mixes a value with
                // NULL, and "None" holds only NULL.
                string file = Db3(test, "One", 1, new[] { "G7", "G7" }, "Two", 1, new[] { "G1", "G2" }, "Some", 1, new[] { "G1", null }, "None", 1, new string[] { null });
                IDictionary<string, IList<KeyValuePair<string, string>>> contexts = new Dictionary<string, IList<KeyValuePair<string, string>>>();
                IList<ISpotSetItem> items = new[] { "One", "Two", "Some", "None", "Missing" }.Select(n => (ISpotSetItem)new SpotSetItem { SpotDBSource = file, InternalSetName = n }).ToList();

                ((SpotColorPool)test.System.SystemPools.SpotColorPool).GetGradationContextForSpotcolorSets(test.System.Db3Connector, items, ref contexts);

                // One repeated value is kept, while differing values, even with a NULL among them,
                // give "Multiple". Only NULLs, or a set absent from the file, give "Default". The
                // results are keyed by the file path and keep the order of the items.
                Assert.Equal(new[] { "One=G7", "Two=Multiple", "Some=Multiple", "None=Default", "Missing=Default" },
                    contexts[file].Select(p => p.Key + "=" + p.Value));
            }
        }
    }
}
