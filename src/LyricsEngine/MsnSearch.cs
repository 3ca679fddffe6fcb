using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace LyricsEngine
{
    class MsnSearch
    {
        /// <summary>
        /// Convert our query to a URL
        /// </summary>
        /// <param name="input">Query string</param>
        /// <returns>MSN Live Search URL</returns>
        static Uri GetMSNSearchURL(string input)
        {
            // FORMAT=XML asks for an XML response, which the url element regex below relies on.
            StringBuilder MSNSearchQuery = new StringBuilder("http://search.msn.com/results.aspx?FORMAT=XML&q=");
            MSNSearchQuery.Append(HttpUtility.UrlEncode(input));
            return new Uri(MSNSearchQuery.ToString());
        }

        /// <summary>
        /// Request search results from MSN Live search
        /// </summary>
        /// <param name="input">Query string</param>
        /// <returns>Search results from MSN Live</returns>
        public static IList<Uri> SearchString(string input)
        {
            Uri u = GetMSNSearchURL(input);

            WebRequest wr = WebRequest.Create(u);
            WebResponse resp = wr.GetResponse();
            System.IO.Stream dataStream = resp.GetResponseStream();
            StreamReader reader = new StreamReader(dataStream);

            string responseFromServer = reader.ReadToEnd();
            reader.Close();
            resp.Close();

            List<Uri> searchResults = new List<Uri>();

            // Singleline lets a URL element span lines; the lazy match stops at the first closing
            // tag, so each element gives one result.
            Regex urlRE = new Regex(@"<url>(.+?)</url>", RegexOptions.Singleline);

            for (Match m = urlRE.Match(responseFromServer); m.Success; m = m.NextMatch())
            {
                // A captured value that is not an absolute URI makes the Uri constructor throw,
                // and the whole search fails.
                searchResults.Add(new Uri(m.Groups[1].Value));
            }

            return searchResults;
        }
    }
}
