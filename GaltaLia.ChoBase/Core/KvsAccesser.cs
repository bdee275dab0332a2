/*
 * Runs every SQLite query behind the ChoBase facade on one lazily opened connection kept in a
 * static field. Each operation creates a command from Connection, binds values through
 * AddParameter, and executes it. The first access opens the file and creates the table if the file
 * did not exist yet. Keys are the primary key, so lookups and deletes touch at most one row, and
 * writes overwrite any earlier value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;

namespace GaltaLia.ChoBase.Core
{
    static class KvsAccesser
    {
        #region Queries

        internal const string TableName = "ChoBase";
        internal const string ColumnKey = "KvsKey";
        internal const string ColumnValue = "KvsValue";
        internal const string ColumnUpdated = "Updated";

        internal const string OrderParamname = "OrderDirection";

        private const string QueryFindByID
            = "select KvsValue from " + TableName + " where KvsKey = :" + ColumnKey;

        /// <summary>
        /// The {0} slot takes the sort keyword; instr(...) = 1 holds only when the stored key
        /// starts with the bound text.
        /// </summary>
        private const string QueryScanByID
            = "select KvsValue from " + TableName + " where instr(KvsKey, :" + ColumnKey + ") = 1 order by KvsKey {0}";

        /// <summary>
        /// Unlike the scan, this uses like, so % and _ in the bound value act as wildcards.
        /// </summary>
        private const string QueryCountByKey
            = "select count(" + ColumnValue + ") from " + TableName + " where KvsKey like :" + ColumnKey;

        private const string QueryDeleteByKey
            = "delete from " + TableName + " where KvsKey = :" + ColumnKey;

        /// <summary>
        /// The placeholder names are written out here and must stay equal to ColumnKey and
        /// ColumnValue, which are the names AddParameter binds. With KvsKey as primary key, replace
        /// removes any row with the same key and inserts the new one, refreshing Updated.
        /// </summary>
        private const string QueryReplace
            = "replace into ChoBase (KvsKey,KvsValue,Updated) values (:KvsKey,:KvsValue,current_timestamp)";

        private const string QuerySelectTableName
            = "SELECT count(*) FROM SQLITE_MASTER WHERE TYPE ='table' AND NAME = '{0}'";
        #endregion


        #region Create DB
        /// <summary>
        /// Shared by every call and set once by the Connection getter; CreateTable reads it
        /// directly, so it must already be set when that runs.
        /// </summary>
        private static DbConnection _connection;

        /// <summary>
        /// Search record by primary-key.
        /// </summary>
        /// <param name="key">Primary-key.</param>
        /// <returns>String value.</returns>
        public static string SelectByKey(string key)
        {
            using (var cmd = Connection.CreateCommand())
            {
                cmd.CommandText = QueryFindByID;
                AddParameter(cmd, ColumnKey, key);

                using var rdr = cmd.ExecuteReader();
                // The primary key allows at most one matching row, so only the first is read.
                if (rdr.Read())
                {
                    return (string)rdr[ColumnValue];
                }
            }

            // Reached when no row matched; ChoBase.ContainsKey relies on this exception to report
            // a missing key.
            throw new KeyNotFoundException(key.ToString());
        }

        /// <summary>
        /// Search records by common-prefix.
        /// </summary>
        /// <param name="key">Common-prefix of primary-key.</param>
        /// <param name="direction">Scan direction of table as ordered result.</param>
        /// <returns>Multiple string values.</returns>
        public static IList<string> ScanByKey(string key, SortDirections direction)
        {
            using (var cmd = Connection.CreateCommand())
            {
                var ret = new List<string>();
                // SortDirections.Asc becomes "Asc" and Desc becomes "Desc", which SQLite reads as
                // ASC and DESC because keywords ignore case.
                cmd.CommandText = string.Format(QueryScanByID, direction.ToString());
                // A plain, case-sensitive prefix match: no character in the key acts as a wildcard.
                AddParameter(cmd, ColumnKey, key);

                using var rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    ret.Add((string)rdr[ColumnValue]);
                }

                return ret;
            }
        }

        /// <summary>
        /// Delete record by primary-key.
        /// </summary>
        /// <param name="key">Primary-key</param>
        /// <returns>The count of deleted record</returns>
        public static int DeleteByKey(string key)
        {
            using (var cmd = Connection.CreateCommand())
            {
                cmd.CommandText = QueryDeleteByKey;
                AddParameter(cmd, ColumnKey, key);

                // Returns 1 when the key existed and 0 otherwise, since keys are unique.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Merge record using primary-key.
        /// </summary>
        /// <param name="key">Primary-key.</param>
        /// <param name="val">String value.</param>
        public static void Merge(string key, string val)
        {
            using (var cmd = Connection.CreateCommand())
            {
                cmd.CommandText = QueryReplace;
                AddParameter(cmd, ColumnKey, key);
                AddParameter(cmd, ColumnValue, val);

                cmd.ExecuteNonQuery();
            }
        }

        internal static DbParameter AddParameter(DbCommand cmd, string columnName, object value)
        {
            var prm = cmd.CreateParameter();
            prm.ParameterName = columnName;
            prm.Value = value;
            cmd.Parameters.Add(prm);
            return prm;
        }
        #endregion

        public static DbConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    // The file check must come before opening: opening a SQLite connection creates
                    // a missing file, so a later check would always find it and the table would
                    // never be created.
                    var existDbFile = ConnectionUtil.ExistDbFile;
                    _connection = ConnectionUtil.GetNewConnection();

                    if (!existDbFile)
                    {
                        CreateTable();
                    }
                }

                return _connection;
            }
        }

        private static void CreateTable()
        {
            using (var cmd = _connection.CreateCommand())
            {
                // Both columns are not null, so a Merge with a null value fails on this
                // constraint.
                var sqlTable =
                    "\tcreate table ChoBase(" +
                    "\t\tKvsKey text  not null ," +
                    "\t\tKvsValue text not null ," +
                    "\t\tUpdated numeric  not null ," +
                    "\t\tprimary key (KvsKey)" +
                    "\t)\t";

                cmd.CommandText = sqlTable;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
