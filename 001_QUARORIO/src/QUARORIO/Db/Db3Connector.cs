using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using QUARORIO.CPTypes.ColorDefinition;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// Reads spot-colour database files: SQLite files with the tables of Schema.
    /// </summary>
    public class Db3Connector : IDb3Connector
    {
        /// <summary>
        /// The tables of a spot-colour database: its sets, whether each is calibrated, and the
        /// colours of each set with their gradation.
        /// </summary>
        public const string Schema =
            "CREATE TABLE SpotSets (Name TEXT PRIMARY KEY, Calibrated INTEGER NOT NULL);" +
            "CREATE TABLE Colors (SpotSet TEXT NOT NULL, Name TEXT NOT NULL, Gradation TEXT);";

        public bool IsSpotSetCalibrated(string dbFile, string spotSet, out bool calibrated)
        {
            calibrated = false;
            object value = null;
            bool read = Query(dbFile, "SELECT Calibrated FROM SpotSets WHERE Name = $set", spotSet, reader => value = reader.GetValue(0));
            if (value == null)
            {
                return false;
            }

            calibrated = (long)value != 0;
            return read;
        }

        public bool ReadColorDefinitions(string dbFile, string spotSet, List<ColorDefinition> colorDefinitions)
        {
            bool found = false;
            if (!Query(dbFile, "SELECT 1 FROM SpotSets WHERE Name = $set", spotSet, reader => found = true) || !found)
            {
                return false;
            }

            return Query(dbFile, "SELECT Gradation FROM Colors WHERE SpotSet = $set", spotSet,
                reader => colorDefinitions.Add(new ColorDefinition { Gradation = reader.IsDBNull(0) ? null : reader.GetString(0) }));
        }

        /// <summary>
        /// Runs the query with the set name as $set on the file, read-only, and hands each row on;
        /// false when the file is missing or cannot be read.
        /// </summary>
        private static bool Query(string dbFile, string sql, string spotSet, System.Action<SqliteDataReader> row)
        {
            if (string.IsNullOrEmpty(dbFile) || !File.Exists(dbFile))
            {
                return false;
            }

            SqliteConnectionStringBuilder connection = new SqliteConnectionStringBuilder { DataSource = dbFile, Mode = SqliteOpenMode.ReadOnly, Pooling = false };
            try
            {
                using (SqliteConnection db = new SqliteConnection(connection.ToString()))
                using (SqliteCommand command = db.CreateCommand())
                {
                    db.Open();
                    command.CommandText = sql;
                    command.Parameters.AddWithValue("$set", spotSet ?? string.Empty);
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            row(reader);
                        }
                    }
                }

                return true;
            }
            catch (SqliteException)
            {
                return false;
            }
        }
    }
}
