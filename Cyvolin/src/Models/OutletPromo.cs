/*
 * An ID and name pair; it doesn't derive from BaseModel.
 */
using JalteTo.Mobile.Core.Models.Base;

namespace Cyvolin.Models
{
    public class OutletPromo 
    {

        public int OutletPromoID { get; set; }
        public string Name { get; set; }
    }
}
