using System.Collections.Generic;
using System.Linq;

namespace VALROVIA.Backend
{
    public static class UrlUtility
    {
        /// <summary>
        /// Joins the parts with single slashes: Join(new[] { "http://host/", "/api", "v2" }) gives
        /// "http://host/api/v2".
        /// </summary>
        public static string Join(IEnumerable<string> parts)
        {
            return string.Join("/", parts.Select((part, i) => i == 0 ? part.TrimEnd('/') : part.Trim('/')));
        }
    }
}
