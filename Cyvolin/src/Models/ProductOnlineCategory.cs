/*
 * A category record holding two IDs, a Level value, two further level numbers and a description,
 * with no logic of its own.
 */
namespace Cyvolin.Models
{
    public class ProductOnlineCategory
    {
        public int ProductOnlineCategoryID { get; set; }
        public int ELROVELProductOnlineCategoryID { get; set; }
        public int Level { get; set; }
        public int Level1 { get; set; }
        public int Level2 { get; set; }
        public string Description { get; set; }

        public ProductOnlineCategory()
        {
        }
    }
}
