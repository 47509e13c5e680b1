namespace Valrevex
{
    /// <summary>
    /// One row of the service's version list: when each data method was last updated, whether the
    /// device must fetch it again, and the app version on offer.
    /// </summary>
    public class APIMaster
    {
        public string api_name { get; set; }
        public string updated_on { get; set; }
        public string DeviceLastUpdate { get; set; }
        public string UpdateY_N { get; set; }
        public string APIDate { get; set; }
        public string app_version { get; set; }
        public string app_update_remarks { get; set; }
        public string app_update_type { get; set; }
        public string app_download_link { get; set; }
    }
}
