/*
 * Collects optional search filters and paging for list requests. Unset nullable filters stay null,
 * and the constructor makes PublishedOnly true by default.
 */
using JalteTo.Mobile.Core.Exceptions;
using System;

namespace Cyvolin.Models
{
    public class RequestParameter
    {
        public string SearchText { get; set; }
        public byte? Type { get; set; }
        public int? CategoryID { get; set; }
        public bool? PreferredOnly { get; set; }
        /// <summary>
        /// Skip is the only paging value here, and it defaults to 0.
        /// </summary>
        public int Skip { get; set; }
        public bool PublishedOnly { get; set; }
        public int? OutletPromoID { get; set; }
        public bool IsTop10 { get; set; }
        public Guid? GUID { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }

       
        public RequestParameter()
        {
            try
            {
                // Callers that want it off must set it to false after construction.
                PublishedOnly = true;
            }
            catch (Exception ex)
            {

                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
