/*
 * Keeps a local SQLite table of API names, each with an update flag, and mirrors it into
 * App.List_APIMaster. The constructor gets the platform connection and creates the table if
 * needed, so it runs before any other call. Seeding first empties the table, and resetting a flag
 * re-reads the whole table to refresh the cached list.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace Valrevex
{
    public class APIMasterDatabase
    {
        private SQLiteConnection conn;
        public APIMasterDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<APIMaster>();
        }
        public IEnumerable<APIMaster> GetAPIMaster(string Querryhere)
        {
            return conn.Query<APIMaster>(Querryhere).ToList();
        }
        public IEnumerable<APIMaster> FillAPIMaster()
        {
            List<APIMaster> listSendItem = conn.Query<APIMaster>("Select * from APIMaster");
            // ToList builds a new list each time, so the list stored on App and the list returned
            // to the caller are separate objects.
            App.List_APIMaster = listSendItem.ToList();
            return listSendItem.ToList();
        }
        public IEnumerable<APIMaster> InsertAPIMaster()
        {
            conn.Query<APIMaster>("delete from APIMaster");
            List<APIMaster> listSendItem = conn.Query<APIMaster>("INSERT INTO 'APIMaster' ('api_name','updated_on','DeviceLastUpdate','UpdateY_N') VALUES ('GetGADNotifications','12-07-2021',NULL,'N'),('GetRestHouse','12-07-2021',NULL,'N')");
            App.List_APIMaster = listSendItem.ToList();
            return listSendItem.ToList();
        }
        public string AddAPIMaster(APIMaster service)
        {
            conn.Insert(service);
            return "success";
        }

        public string UpdateDataDone(string APIName_)
        {
            // The name is wrapped in % wildcards, so any api_name containing it matches: passing
            // "Rest" resets the flag on GetRestHouse.
            conn.Query<APIMaster>("update APIMaster set UpdateY_N = 'N' where api_name like ?", "%" + APIName_ + "%");
            FillAPIMaster();
            return "success";
        }
        public string UpdateAPIMaster(string[] param)
        {
            // The three param entries bind in order to APIDate, UpdateY_N and api_name.
            conn.Query<APIMaster>("update APIMaster set APIDate = ?, UpdateY_N = ? where api_name = ?", param);
            return "success";
        }

        public string DeleteAPIMaster()
        {
            conn.Query<APIMaster>("delete from APIMaster");
            return "success";
        }

        public string Custom(string query)
        {
            conn.Query<APIMaster>(query);
            return "success";
        }
    }
}
