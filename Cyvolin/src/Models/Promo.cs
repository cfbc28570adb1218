/*
 * A promo record pairing a product ID, name and image URL with additional text.
 */
using JalteTo.Mobile.Core.Models.Base;

namespace Cyvolin.Models
{
    public class Promo : BaseModel
    {

        public int ProductID { get; set; }
        public string Product_Name { get; set; }
        public string Product_MediaURL { get; set; }
        public string AdditionalText { get; set; }
    }
}
