/*
 * A reason entry: an ID, a description and the reason type it belongs to.
 */
using JalteTo.Mobile.Core.Models.Base;

namespace Cyvolin.Models
{
    public class Reason : BaseModel
    {

        public int ReasonID { get; set; }
        public string Description { get; set; }
        public int SystemReasonTypeID { get; set; }
    }
}
