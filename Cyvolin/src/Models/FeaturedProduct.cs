/*
 * A featured product with display text, an image URL and a start and end offset. It holds data
 * only, with no logic or change notifications of its own.
 */
using System;
using JalteTo.Mobile.Core.Models.Base;

namespace Cyvolin.Models
{
    public class FeaturedProduct : BaseModel
    {


        public int ProductID { get; set; }
        public string ProductName { get; set; }
        public string Description { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
        public string ImageURL { get; set; }
        
        public FeaturedProduct()
        {
        }
    }
}
