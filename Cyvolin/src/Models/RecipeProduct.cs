/*
 * A product referenced by a recipe step, carried as its ID, name, code, GUID and image URL.
 */
using System;

namespace Cyvolin.Models
{
    public class RecipeProduct
    {
        public int ProductID { get; set; }
        public string Product_Name { get; set; }
        public string Product_Code { get; set; }
        public Guid Product_GUID { get; set; }
        public string Product_MediaURL { get; set; }

    }
}
