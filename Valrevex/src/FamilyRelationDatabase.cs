/*
 * Holds the family relation lookup in the local SQLite FamilyRelation table and caches it on
 * App.ListFamilyRelations. Each instance gets the platform connection and creates the table. The
 * seed method inserts four fixed relations, which the fill method later reads back.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace Valrevex
{
    public class FamilyRelationDatabase
    {
        private SQLiteConnection conn;
        public FamilyRelationDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<FamilyRelation>();
        }
        public IEnumerable<FamilyRelation> FillFamilyRelation()
        {
            // Grouping by fam_rel_name collapses relations that share a name into one row in the
            // cached list.
            App.ListFamilyRelations = conn.Query<FamilyRelation>("Select * from FamilyRelation group by fam_rel_name");
            return App.ListFamilyRelations.ToList();
        }
        public IEnumerable<FamilyRelation> GetFamilyRelation(string Querryhere, string[] aray)
        {
            return conn.Query<FamilyRelation>(Querryhere, aray).ToList();
        }
        public string AddFamilyRelation(FamilyRelation service)
        {
            conn.Insert(service);
            return "success";
        }
        public string DeleteFamilyRelation()
        {
            conn.Query<FamilyRelation>("delete from FamilyRelation");
            return "success";
        }

        public string DeleteFamilyRelationByID(int _ID)
        {
            // The integer is written straight into the SQL text, so passing 3 runs "delete from
            // FamilyRelation where fam_rel_id = 3".
            conn.Query<FamilyRelation>("delete from FamilyRelation where fam_rel_id = " + _ID + "");
            return "success";
        }

        public string Custom(string query)
        {
            conn.Query<FamilyRelation>(query);
            return "success";
        }

        public string CustomForUpdate(string query, string[] aray)
        {
            try
            {
                // Any exception from the statement is swallowed and reported only as the "failed"
                // string.
                conn.Query<FamilyRelation>(query, aray);
                return "success";
            }
            catch
            {
                return "failed";
            }
        }

        public string InsertFamilyRelation()
        {
            try
            {
                // Seeds relation ids 1 to 4 with their names; any exception here is returned as
                // "failed" rather than thrown.
                conn.Query<FamilyRelation>("insert into FamilyRelation (fam_rel_id,fam_rel_name) values ('1','Spouse'),('2','Daughter'),('3','Son'),('4','Parents')");
                return "success";
            }
            catch
            {
                return "failed";
            }
        }
    }
}
