/*
 * Wraps one SQLite connection for the VisitPurpose table: the constructor opens it and ensures the
 * table exists, then methods read, insert, delete or run caller-supplied SQL. FillVisitPurpose
 * also caches its result in App.ListVisitPurposes. Most methods return "success" unconditionally;
 * only CustomForUpdate and InsertVisitPurpose catch errors and return "failed".
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Valrevex
{
    public class SliderClass
    {
        public string TextToShow { get; set; }
        public string ImageName { get; set; }
    }

    public class VisitPurposeDatabase
    {
        SQLiteConnection conn;
        public VisitPurposeDatabase()
        {
            // The connection comes from the platform's ISQLite implementation; CreateTable runs
            // before any query so the table is present.
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<VisitPurpose>();
        }

        public IEnumerable<VisitPurpose> FillVisitPurpose()
        {
            // Grouping by PurposeCode yields one row per code.
            App.ListVisitPurposes = conn.Query<VisitPurpose>("Select * from VisitPurpose group by PurposeCode");
            return App.ListVisitPurposes.ToList();
        }

        public IEnumerable<VisitPurpose> GetVisitPurpose(string Querryhere, string[] aray)
        {

            // Values in aray bind in order to the ? placeholders in Querryhere.
            return conn.Query<VisitPurpose>(Querryhere, aray).ToList();

        }

        public string AddVisitPurpose(VisitPurpose service)
        {

            conn.Insert(service);
            return "success";
        }

        public string DeleteVisitPurpose()
        {
            conn.Query<VisitPurpose>("delete from VisitPurpose");
            return "success";
        }

        public string DeleteVisitPurposeByID(int _ID)
        {
            // The ID is formatted into the SQL text, so 3 gives "delete from VisitPurpose where
            // PurposeCode = 3".
            conn.Query<VisitPurpose>(string.Format("delete from VisitPurpose where PurposeCode = {0}", _ID));
            return "success";
        }

        public string Custom(string query)
        {
            conn.Query<VisitPurpose>(query);
            return "success";
        }

        public string CustomForUpdate(string query, string[] aray)
        {
            try
            {
                conn.Query<VisitPurpose>(query, aray);
                return "success";
            }
            catch
            {
                return "failed";
            }

        }

   
        public string InsertVisitPurpose()
        {
            try
            {
            // Each call adds another Private row with code 2; FillVisitPurpose's grouping returns
            // such duplicates once.
            conn.Query<VisitPurpose>("insert into VisitPurpose (Purpose,PurposeCode) values ('Private','2') ");
            return "success";
            }catch
            {
                return "failed";
            }
        }
    }
}
