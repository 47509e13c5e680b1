namespace Valrevex
{
    /// <summary>
    /// A notice shown on Home, with the link of its PDF.
    /// </summary>
    public class GetNotification
    {
        public string SNO { get; set; }
        public string Notification_Text { get; set; }
        public string Notification_Link { get; set; }
    }
}
