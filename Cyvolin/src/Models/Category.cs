/*
 * A category with an ID, a description and an optional numeric type.
 */
using JalteTo.Mobile.Core.Models.Base;
using System;

namespace Cyvolin.Models
{
    public class Category : BaseModel
    {
       public int CategoryID { get; set; }
       public string Description { get; set; }
       public int? Type { get; set; }
    }
}
