/*
 * Lists a product used in a tip step: its ID, name, code, GUID and picture address, with no logic.
 */
using JalteTo.Mobile.Core.Models.Base;
using Newtonsoft.Json;
using System;

namespace Cyvolin.Models
{
    public class BeautyTipProduct
    {
        public int ProductID { get; set; }
        public string Product_Name { get; set; }
        public string Product_Code { get; set; }
        public Guid Product_GUID { get; set; }
        public string Product_MediaURL { get; set; }
    }
}
