/*
 * Three string properties: refrence_date, marked_out and leave_id.
 */
namespace Valrevex.Model
{
    public class UserData
    {
        public string refrence_date { get; set; }
        public string marked_out { get; set; }
        public string leave_id { get; set; }
    }
}
