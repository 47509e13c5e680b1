namespace Valrevex
{
    /// <summary>
    /// A rest house, with its map address for the preview and its navigation link.
    /// </summary>
    public class Accommodation
    {
        public string RestHouseCode { get; set; }
        public string RestHouseName { get; set; }
        public string RestHouseAddress { get; set; }
        public string RestHousePhoneNo { get; set; }
        public string gps_location { get; set; }
        public string location_link { get; set; }
    }
}
