/*
 * Wraps one SQLite connection, fetched through the Xamarin.Forms DependencyService, to read and
 * write UserData rows. The constructor sets up the connection and table that every other method
 * relies on. Reads return materialized lists and writes return "success", and only CustomForUpdate
 * turns an exception into "failed".
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
namespace Valrevex.Model
{
    public class UserDataDatabase
    {
        private SQLite.SQLiteConnection conn;
        public UserDataDatabase()

        {
            // A platform ISQLite implementation must be registered for this call to yield a
            // connection.
            conn = DependencyService.Get<ISQLite>().GetConnection();
            //This code will create a table in your database
            conn.CreateTable<UserData>();

        }

        public IEnumerable<UserData> GetUserData(string Querryhere,string[] aray)
        {
            // The values in aray fill the ? placeholders of Querryhere in order.
            return (from de in conn.Query<UserData>(Querryhere,aray)select de).ToList();
        }

        public IEnumerable<UserData> FillUserData()
        {
            // Grouping like this makes SQLite keep one row per refrence_date.
            return (from de in conn.Query<UserData>("Select * from UserData group by refrence_date")select de).ToList();
        }
        
        public IEnumerable<UserData> GetUserData()
        {
            // Skips rows whose marked_out is null or empty before grouping.
            return (from de in conn.Query<UserData>("Select * from UserData where ifnull(marked_out,'') <> ''  group by refrence_date")select de).ToList();
        }
        public string AddUserData(UserData service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteUserData()
        {
            conn.Query<UserData>("delete from UserData");
            return "success";
        }

        public string DeleteUserDataID(int leaveid)
        {
            conn.Query<UserData>("delete from UserData where leave_id = ?", leaveid);
            return "success";
        }
        public string Custom(string query)
        {
            conn.Query<UserData>(query);
            return "success";
        }
        public string CustomForUpdate(string query, string[] aray)
        {
            try
            {
                conn.Query<UserData>(query, aray);
                return "success";
            }
            catch
            {
                return "failed";
            }
            
        }
    }
}
