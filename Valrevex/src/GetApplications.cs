/*
 * Plain data holder for one booking application. Every field, including dates and room counts, is
 * a string, so no parsing or validation happens here.
 */
namespace Valrevex
{
    public class GetApplications
    {
        public string Location { get; set; }
        public string ApplicationCode { get; set; }
        public string ApplicantName { get; set; }
        public string Designation { get; set; }
        public string Purpose { get; set; }
        public string RequestDateFrom { get; set; }
        public string RequestDateTo { get; set; }
        public string NoOfRooms { get; set; }
        public string RequestDate { get; set; }
        public string BookingDate { get; set; }
        public string RoomsAlloted { get; set; }
        public string IfRejected { get; set; }
        /// <summary>
        /// Extra1 to Extra4 are spare string slots with no meaning assigned in this class.
        /// </summary>
        public string Extra1 { get; set; }
        public string Extra2 { get; set; }
        public string Extra3 { get; set; }
        public string Extra4 { get; set; }
    }
}
