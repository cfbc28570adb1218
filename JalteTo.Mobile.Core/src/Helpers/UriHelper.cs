using System.Linq;

namespace JalteTo.Mobile.Core.Helpers
{
    public static class UriHelper
    {
        /// <summary>
        /// Joins the parts with one '/' between them, trimming slashes and backslashes at each
        /// join. For example, "a/", "/b" gives "a/b". Null parts are treated as empty, and a null
        /// or empty array gives "".
        /// </summary>
        public static string CombineUri(params string[] uriParts)
        {
            string uri = string.Empty;
            if (uriParts != null && uriParts.Count() > 0)
            {
                char[] trims = new char[] { '\\', '/' };
                uri = (uriParts[0] ?? string.Empty).TrimEnd(trims);
                for (int i = 1; i < uriParts.Count(); i++)
                {
                    uri = string.Format("{0}/{1}", uri.TrimEnd(trims), (uriParts[i] ?? string.Empty).TrimStart(trims));
                }
            }

            return uri;
        }
    }
}
