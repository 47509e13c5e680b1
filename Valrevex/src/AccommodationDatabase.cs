/*
 * Stores rest houses in the local SQLite Accommodation table and publishes a deduplicated list
 * through App.ListAccommodations. The constructor gets the platform connection and creates the
 * table if it is absent. Reads, deletes and the seed insert all run on that one connection.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace Valrevex
{
    public class AccommodationDatabase
    {
        private SQLiteConnection conn;
        public AccommodationDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<Accommodation>();
        }
        public IEnumerable<Accommodation> FillAccommodation()
        {
            // Grouping by RestHouseCode gives one row per code, so a code inserted twice shows up
            // once in the cached list.
            App.ListAccommodations = conn.Query<Accommodation>("Select * from Accommodation group by RestHouseCode");
            return App.ListAccommodations.ToList();
        }
        public IEnumerable<Accommodation> GetAccommodation(string Querryhere, string[] aray)
        {
            return conn.Query<Accommodation>(Querryhere, aray).ToList();
        }
        public string AddAccommodation(Accommodation service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteAccommodation()
        {
            conn.Query<Accommodation>("delete from Accommodation");
            return "success";
        }

        public string DeleteAccommodationByID(string _ID)
        {
            // The code is bound as a parameter, so every row with exactly that RestHouseCode is
            // removed.
            conn.Query<Accommodation>("delete from Accommodation where RestHouseCode = ?", _ID);
            return "success";
        }

        /// <summary>
        /// Custom lets any SQLite exception reach the caller, unlike CustomForUpdate, which turns
        /// it into "failed".
        /// </summary>
        public string Custom(string query)
        {
            conn.Query<Accommodation>(query);
            return "success";
        }

        public string CustomForUpdate(string query, string[] aray)
        {
            try
            {
                conn.Query<Accommodation>(query, aray);
                return "success";
            }
            catch
            {
                return "failed";
            }
        }

        public string InsertAccommodation()
        {
            try
            {
                // Seeds four rest houses with code and name only; their address, phone and
                // location columns stay null.
                conn.Query<Accommodation>("insert into Accommodation (RestHouseCode,RestHouseName) values ('R1000004','Landaria Bhawan (Delhi)'),('R1000005','Landaria Sadan (Delhi)'),('R1000006','Landaria Bhawan (Chandigarh)'),('R1000007','Willy’s Park Circuit House(Shimla)') ");
                return "success";
            }
            catch
            {
                return "failed";
            }
        }
    }
}
