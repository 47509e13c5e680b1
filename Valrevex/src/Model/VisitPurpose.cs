/*
 * Holds one visit purpose: its code and its text, both strings.
 */
namespace Valrevex
{
    public class VisitPurpose
    {
        public string PurposeCode { get; set; }
        public string Purpose { get; set; }
    }
}
