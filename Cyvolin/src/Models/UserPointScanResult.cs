/*
 * Flags describing the outcome of a point scan, with Points left null when no amount comes back.
 */
namespace Cyvolin.Models
{
    public class UserPointScanResult
    {

        public bool IsValid { get; set; }

        public bool IsValidDate { get; set; }
        public bool IsValidDateFrom { get; set; }
        public bool IsValidDateTo { get; set; }

        public bool IsValidScan { get; set; }
        public bool IsAlreadyEarned { get; set; }
        public bool IsError { get; set; }

        public decimal? Points { get; set; }
    }
}
