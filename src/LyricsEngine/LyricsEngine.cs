/*
 * Answers lyric requests from the local database first and falls back to web search, caching any
 * lyrics found on the web. The database path is fixed at construction, and the site list is loaded
 * then. One LyricsInternet instance lives as long as the engine because it remembers the last
 * search, which lets a call with tryNextResult move on to the next hit. Each answer comes back in
 * an EngineResult together with the query that produced it.
 */
using System;
using System.Collections;

namespace LyricsEngine
{
    public class LyricsEngine
    {
        public ArrayList siteList = new ArrayList();
        
        LyricsInternet internetSearch = new LyricsInternet();
        
        string databasePath = "";

        /// <summary>
        /// Creates lyrics.mdb under datapath from the embedded copy when it is absent, then loads
        /// the sites. If GetSites fails, siteList becomes null.
        /// </summary>
        public LyricsEngine(string datapath)
        {
            try
            {
                databasePath = System.IO.Path.Combine(datapath, "lyrics.mdb");

                if (!System.IO.File.Exists(databasePath))
                {
                    LyricsDatabase.CreateDatabase(databasePath);
                }

                siteList = LyricsDatabase.GetSites(databasePath);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Deletes all entries from our lyrics database
        /// </summary>
        public void DeleteAllLyrics()
        {
            try
            {
                LyricsDatabase.DeleteAllLyrics(databasePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both database calls swallow their own errors, so siteList takes the new sites even if
        /// the stored copy could not be written.
        /// </summary>
        public void UpdateSites(ArrayList sites)
        {
            try
            {
                LyricsDatabase.DeleteAllSites(databasePath);
                LyricsDatabase.AddSites(sites, databasePath);
                siteList = sites;
            }
            catch
            {
            }
        }

        public ArrayList GetSites()
        {
            return LyricsDatabase.GetSites(databasePath);
        }

        /// <summary>
        /// With tryNextResult the database is skipped and the next search hit is tried. On a web
        /// miss, the bracket-filtered track is searched only if filtering changed some field; for
        /// example, the title "Song (Live)" is retried as "Song ". A web hit is cached under the
        /// unfiltered track. isFromDb is true only for a database hit. success is true whenever no
        /// exception occurs, even when lyrics is null, and an exception returns null.
        /// </summary>
        public EngineResult GetLyrics(TrackData track, bool useDB, bool tryNextResult)
        {
            try
            {
                string lyrics = null;
                bool wasFromDb = true;

                if (useDB && !tryNextResult)
                {
                    lyrics = LyricsDatabase.GetLyrics(track, databasePath);
                }

                if (lyrics == null)
                {
                    lyrics = internetSearch.GetLyrics(track, siteList, tryNextResult);
                    
                    if (lyrics == null)
                    {
                        TrackData filteredTrack = track.FilterTrackData();

                        if (filteredTrack.artist != track.artist || filteredTrack.track != track.track || filteredTrack.album != track.album)
                        {
                            lyrics = internetSearch.GetLyrics(filteredTrack, siteList, tryNextResult);
                        }
                    }

                    // Deleting first keeps one row per track, because AddLyrics inserts without
                    // checking for an existing row.
                    if (tryNextResult && lyrics != null)
                    {
                        LyricsDatabase.DeleteLyrics(track, databasePath);
                    }

                    if (lyrics != null)
                    {
                        LyricsDatabase.AddLyrics(track, lyrics, databasePath);
                    }

                    wasFromDb = false;
                }

                return new EngineResult(new EngineQuery(track, useDB, tryNextResult, "", EngineQuery.QueryType.GetLyrics), lyrics, true, wasFromDb);
            }
            catch
            {
                return null;
            }
        }

        public bool UpdateLyrics(TrackData track, string newLyrics)
        {
            try
            {
                return LyricsDatabase.EditLyrics(track, newLyrics, databasePath);
            }
            catch
            {
                return false;
            }
        }

        public bool DeleteLyrics(TrackData track)
        {
            try
            {
                return LyricsDatabase.DeleteLyrics(track, databasePath);
            }
            catch
            {
                return false;
            }
        }
    }

    public class EngineResult
    {
        public EngineQuery query;
        public string lyrics;
        public bool success;
        public bool isFromDb;

        public EngineResult(EngineQuery thequery, string thelyrics, bool isSuccess, bool fromDB)
        {
            query = thequery;
            lyrics = thelyrics;
            success = isSuccess;
            isFromDb = fromDB;
        }
    }

    public class EngineQuery
    {
        public TrackData track;
        public bool useDatabase;
        public bool useNextResult;
        public QueryType type;
        public string site;
        public string lyrics;

        public enum QueryType
        {
            GetLyrics,
            UpdateLyrics,
            DeleteLyrics,
            AddSite
        }

        public EngineQuery(TrackData trackdata, bool usedb, bool nextresult, string updatedLyrics, QueryType querytype)
        {
            track = trackdata;
            useDatabase = usedb;
            useNextResult = nextresult;
            type = querytype;
            lyrics = updatedLyrics;
        }

        public EngineQuery(string asite, QueryType querytype)
        {
            site = asite;
            type = querytype;
        }
    }
}
