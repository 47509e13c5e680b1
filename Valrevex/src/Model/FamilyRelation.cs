/*
 * Holds one family relation: its id and its name, both strings.
 */
namespace Valrevex
{
    public class FamilyRelation
    {
        public string fam_rel_id { get; set; }
        public string fam_rel_name { get; set; }
    }
}
