/*
 * Locates the single SQLite database file and opens fresh connections to it. Callers check
 * ExistDbFile before opening, because opening creates a missing file.
 */
using System.Data.SQLite;
using System.IO;

namespace GaltaLia.ChoBase.Core
{
    class ConnectionUtil
    {
        public static bool ExistDbFile
        {
            get
            {
                var path = GetDbPath();
                return File.Exists(path);
            }
        }

        private static string GetDbPath()
        {
            // A relative path, resolved against the process's current working directory.
            return "ChoBase.db";
        }

        public static SQLiteConnection GetNewConnection()
        {
            var path = GetDbPath();
            var connectionStr = "Data Source=" + path;
            var ret = new SQLiteConnection(connectionStr);
            ret.Open();
            return ret;
        }
    }
}
