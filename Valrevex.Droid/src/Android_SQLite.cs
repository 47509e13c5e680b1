/*
 * Registers an Android implementation that Xamarin.Forms can resolve for ISQLite, opening a SQLite
 * database file kept in the app's personal folder.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Valrevex.Droid;

[assembly: Dependency(typeof(Android_SQLite))]

namespace Valrevex.Droid
{
    public class Android_SQLite : ISQLite
    {
        public SQLite.SQLiteConnection GetConnection()
        {

            var sqliteFilename = "valreVex_fenvonor.sqlite";
            string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string path = Path.Combine(folderPath, sqliteFilename);
            // Each call opens a new connection to the same file, and the caller owns it.
            var conn = new SQLite.SQLiteConnection(path, true);
            return conn;
        }
    }
}
