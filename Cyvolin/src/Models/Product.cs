/*
 * Describes a product and builds three display strings from its raw fields: a combined
 * description, a category breadcrumb and a row of profile hashtags. Each joins only non-empty
 * parts, so missing data shrinks the output rather than leaving separators behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalteTo.Mobile.Core.Models.Base;

namespace Cyvolin.Models
{
    public class Product : BaseModel
    {
        public int ProductID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string DefaultImageURL { get; set; }
        public string FullDescription
        {
            get
            {
                var result = new List<string>();

                if (!string.IsNullOrEmpty(ShortDescription)) result.Add(ShortDescription);
                if (!string.IsNullOrEmpty(LongDescription)) result.Add(LongDescription);

                // A blank line separates the two parts, e.g. 'Gentle' and 'For daily use' become
                // 'Gentle', two newlines, 'For daily use'. With neither present, the result is
                // empty.
                return string.Join(Environment.NewLine + Environment.NewLine, result);

            }

        }

       
        public string ProductOnlineCategory1 { get; set; }
        public string ProductOnlineCategory2 { get; set; }
        public string ProductOnlineCategory3 { get; set; }
        public string ProductOnlineCategory4 { get; set; }
        public string DisplayOnlineCategoryInline
        {
            get
            {
                var data = string.Empty;
                var items = new List<string>();
                if (!string.IsNullOrEmpty(ProductOnlineCategory1)) items.Add(ProductOnlineCategory1);
                if (!string.IsNullOrEmpty(ProductOnlineCategory2)) items.Add(ProductOnlineCategory2);
                if (!string.IsNullOrEmpty(ProductOnlineCategory3)) items.Add(ProductOnlineCategory3);
                if (!string.IsNullOrEmpty(ProductOnlineCategory4)) items.Add(ProductOnlineCategory4);
                // Empty levels are skipped, so 'Hair', '', 'Care' reads 'Hair > Care'.
                if (items.Count > 0)
                    data = string.Join(" > ", items);

                return data;
            }
        }
        public string Media_Description { get; set; }
        public List<ProductMedia> ProductMedias { get; set; }

        public List<ProductProfile> ProductProfiles { get; set; }
        public string DisplayProductProfileInline { 

            get
            {
                var data = string.Empty;
                // A null or empty list gives an empty string.
                if (ProductProfiles != null && ProductProfiles.Count > 0)
                    data = string.Join(" ", ProductProfiles.Select(x => "#" + x.Description.Replace(' ','_')));

                return data;
            }
        }
    }
}
