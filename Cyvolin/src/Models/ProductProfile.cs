/*
 * A product profile entry with IDs, a short type ID, a description and a sort order.
 */
namespace Cyvolin.Models
{
    public class ProductProfile
    {
        public int ProductProfileID { get; set; }
        public int ELROVELProductProfileID { get; set; }
        public short SystemProductProfileTypeID { get; set; }
        public string Description { get; set; }

        public int SortOrder { get; set; }
    }
}
