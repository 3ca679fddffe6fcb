/*
 * Finds lyrics on the web by running one search limited to the configured sites. It then walks the
 * result URLs until one lies on a known site and its page holds that site's begin and end markers.
 * The result list and the current position stay in fields between calls, so tryNextResult resumes
 * after the previous hit instead of searching again. An unusable hit leads to a recursive call for
 * the next one, until the list runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace LyricsEngine
{
    class LyricsInternet
    {
        IList<Uri> MSNResults;
        int currentIndex;

        public LyricsInternet()
        {

        }
        
        public string GetLyrics(TrackData toFind, ArrayList sites, bool tryNextResult)
        {
            try
            {
                string result = null, resultURL = null;

                //if we should iterate to the next search result
                if (tryNextResult)
                {
                    // If tryNextResult is set before any search has run, MSNResults is null. The
                    // indexer below then throws, and the catch returns null.
                    currentIndex++;
                }
                else
                {
                    currentIndex = 0;
                    // Cleared first, so a failed search leaves no earlier results for the catch to
                    // walk.
                    MSNResults = null;
                    MSNResults = MsnSearch.SearchString(MSNQuery(toFind, sites));
                }

                resultURL = MSNResults[currentIndex].ToString();

                foreach (LyricsSite site in sites)
                {
                    // A hit counts for a site when its URL text contains that site's host.
                    // site.URL must be an absolute URI, or the Uri constructor throws and the
                    // catch moves on to the next hit.
                    if (resultURL.Contains(new Uri(site.URL).Host))
                    {
                        WebClient client = new WebClient();
                        Encoding ourencoding = new UTF8Encoding();

                        byte[] resultArray = client.DownloadData(resultURL);
                        string entireString = ourencoding.GetString(resultArray);

                        entireString = entireString.Replace("\n", "");
                        entireString = entireString.Replace("\r", "");

                        int beginIndex;
                        int endIndex;

                        // When beginString is missing, IndexOf gives -1, so beginIndex equals
                        // beginString.Length - 1, which the test below rejects. For example, a
                        // 5-character marker yields 4. endString is searched only from the start
                        // of the lyrics onward.
                        beginIndex = entireString.IndexOf(site.beginString) + site.beginString.Length;
                        endIndex = entireString.IndexOf(site.endString, beginIndex);

                        if (beginIndex != site.beginString.Length - 1 && endIndex != -1)
                        {
                            // Cleanup turns <BR>, <Br> and <br> into newlines, drops &quot;
                            // entities, strips the remaining markup and appends the site credit.
                            // The loop stops at the first site that yields text.
                            result = entireString.Substring(beginIndex, endIndex - beginIndex);

                            if (result != null)
                            {
                                result = result.Replace("\n", "");
                                result = result.Replace("\r", "");
                                result = result.Replace("<BR>", "\n");
                                result = result.Replace("<Br>", "\n");
                                result = result.Replace("<br>", "\n");
                                result = result.Replace("&quot;", "");

                                result = StringFilter.StringFilter.FilterMarkupTags(true, result);
                                // Collapses three newlines in a row, such as those left where
                                // markup between breaks was stripped, into one blank line.
                                result = result.Replace("\n\n\n", "\n\n");

                                result += "\n\nLyrics provided by " + site.URL;

                                break;
                            }
                        }
                    }
                }

                //check if this was a valid search result.  if not, try the next one.
                if (currentIndex < (MSNResults.Count - 1) && result == null)
                {
                    // Each recursive step advances currentIndex by one and stops at the last hit.
                    return GetLyrics(toFind, sites, true);
                }
                else
                {
                    return result;
                }
            }
            catch (Exception e)
            {
                //check if this was a valid search result.  if not, try the next one.
                if (MSNResults != null && currentIndex < (MSNResults.Count - 1))
                {
                    // A download or extraction error on one hit also advances to the next hit.
                    return GetLyrics(toFind, sites, true);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds a query of the form ( site:U1 OR site:U2) intitle:"Track" ( intitle: "Artist" OR
        /// intitle: "Album") intitle: lyrics. A repeated site URL is listed once. An empty album
        /// leaves out the album term, and an empty artist searches by album instead. Only the album
        /// has its square-bracketed sections removed.
        /// </summary>
        string MSNQuery(TrackData toFind, ArrayList sites)
        {
            try
            {
                string query = "";
                ArrayList sitenames = new ArrayList();

                //remove square-bracketed parts of the album string
                string filteredAlbum = StringFilter.StringFilter.FilterBraces(true, toFind.album);

                for (int i = 0; i < sites.Count; i++)
                {
                    if (i == 0)
                    {
                        query = "( site:" + ((LyricsSite)sites[0]).URL;
                        sitenames.Add(((LyricsSite)sites[0]).URL);
                    }

                    if(!sitenames.Contains(((LyricsSite)sites[i]).URL))
                    {
                        query += " OR site:" + ((LyricsSite)sites[i]).URL;
                        sitenames.Add(((LyricsSite)sites[i]).URL);
                    }
                }

                if (toFind.album == "")
                {
                    query = query + ") intitle:\"" + toFind.artist + "\" intitle: \"" + toFind.track + "\" intitle: lyrics";
                }
                else if (toFind.artist == "")
                {
                    query = query + ") intitle:\"" + filteredAlbum + "\" intitle: \"" + toFind.track + "\" intitle: lyrics";
                }
                else
                {
                    query = query + ") intitle:\"" + toFind.track + "\" ( intitle: \"" + toFind.artist + "\" OR intitle: \"" + filteredAlbum + "\") intitle: lyrics";
                }

                return query;
            }
            catch
            {
                return null;
            }
        }
    }
}
