/*
 * Stores cached lyrics and the list of lyrics sites in a Jet database file, opening a new OLE DB
 * connection in each call. Lyrics rows match by title and by either artist or album, so a track
 * with the right album but a different artist still hits the cache. Site rows are replaced
 * wholesale: callers delete all sites and then add the new list. CreateDatabase writes the empty
 * database carried inside the assembly, and the file must exist before the other methods can work.
 * Most failures are swallowed and reported as null or false.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Reflection;
using System.IO;

namespace LyricsEngine
{
    class LyricsDatabase
    {
        /// <summary>
        /// OLE DB binds parameters by position, not by name, so the AddWithValue calls must follow
        /// the order of the placeholders in the SQL. Reordering them would bind the wrong values.
        /// If several rows match, the loop keeps the last one read. When no row matches, null is
        /// returned.
        /// </summary>
        public static string GetLyrics(TrackData track, string dbPath)
        {
            OleDbConnection conn = null;

            try
            {
                string lyrics = null;

                conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPath);

                OleDbCommand cmd = new OleDbCommand ("SELECT * " + "From Lyrics " + "WHERE Title = @title " + "AND (Artist = @artist OR Album = @album)", conn);
                cmd.Parameters.AddWithValue("@title", track.track);
                cmd.Parameters.AddWithValue("@artist", track.artist);
                cmd.Parameters.AddWithValue("@album", track.album);

                conn.Open();
                OleDbDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    lyrics = (string)reader["Lyrics"];
                }

                conn.Close();
                conn = null;

                return lyrics;
            }
            catch (Exception e)
            {
                // Any failure, including a missing file or a null Lyrics column, returns null so
                // the caller falls back to the web; the connection is closed, so that its reader
                // does not keep the database locked.
                if (conn != null)
                {
                    conn.Close();
                }
                return null;
            }
        }

        /// <summary>
        /// Builds one LyricsSite per Sites row, in the order the reader returns them. A null column
        /// makes the string cast throw, and then the whole call returns null rather than a partial
        /// list. The engine stores that null as its site list.
        /// </summary>
        public static ArrayList GetSites(string dbPath)
        {
            ArrayList siteList = new ArrayList();

            try
            {
                OleDbConnection conn;

                conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPath);

                OleDbCommand cmd = new OleDbCommand("SELECT * " + "From Sites", conn);

                conn.Open();
                OleDbDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    siteList.Add(new LyricsSite((string)reader["SiteURL"], (string)reader["BeginString"], (string)reader["EndString"]));
                }

                conn.Close();
                conn = null;

                return siteList;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Inserts a new row without looking for an existing one, so a caller refreshing a track
        /// deletes it first, as LyricsEngine.GetLyrics does when tryNextResult is set. Errors are
        /// ignored, and the caller gets no sign that the insert failed.
        /// </summary>
        public static void AddLyrics(TrackData track, string lyrics, string dbPath)
        {
            try
            {
                OleDbConnection conn;

                conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPath);

                OleDbCommand cmd = new OleDbCommand ("INSERT INTO Lyrics(Title, Artist, Album, Lyrics) " + "VALUES (@title, @artist, @album, @lyrics)", conn);
                cmd.Parameters.AddWithValue("@title", track.track);
                cmd.Parameters.AddWithValue("@artist", track.artist);
                cmd.Parameters.AddWithValue("@album", track.album);
                cmd.Parameters.AddWithValue("@lyrics", lyrics);

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
                conn = null;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Updates every row with the same title and a matching artist or album. It returns true
        /// whether or not any row changed. It has no catch, so connection and SQL errors reach the
        /// caller, where LyricsEngine.UpdateLyrics turns them into false.
        /// </summary>
        public static bool EditLyrics(TrackData track, string lyrics, string dbPath)
        {
            OleDbConnection conn;

            conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPath);

            OleDbCommand cmd = new OleDbCommand("UPDATE Lyrics " + "SET Lyrics = @lyrics " + "WHERE Title = @title " + "AND (Artist = @artist OR Album = @album)", conn);
            cmd.Parameters.AddWithValue("@lyrics", lyrics);
            cmd.Parameters.AddWithValue("@title", track.track);
            cmd.Parameters.AddWithValue("@artist", track.artist);
            cmd.Parameters.AddWithValue("@album", track.album);

            conn.Open();
            cmd.ExecuteNonQuery();
            conn.Close();
            conn = null;

            return true;
        }

        public static bool DeleteAllLyrics(string dbPath)
        {
            try
            {
                OleDbConnection conn;

                conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPath);

                OleDbCommand cmd = new OleDbCommand("DELETE * FROM Lyrics", conn);

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
                conn = null;

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Paired with AddSites to replace the site list. If this delete fails, the later AddSites
        /// appends to the old rows.
        /// </summary>
        public static bool DeleteAllSites(string dbPath)
        {
            try
            {
                OleDbConnection conn;

                conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPath);

                OleDbCommand cmd = new OleDbCommand("DELETE * FROM Sites", conn);

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
                conn = null;

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// All inserts share one open connection and run one at a time without a transaction, so a
        /// failure partway keeps the rows inserted so far. The catch only closes the connection.
        /// Each element must be a LyricsSite, or the foreach cast throws.
        /// </summary>
        public static void AddSites(ArrayList sites, string dbPath)
        {
            OleDbConnection conn = null;

            try
            {
                conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPath);

                conn.Open();

                foreach (LyricsSite site in sites)
                {
                    OleDbCommand cmd = new OleDbCommand("INSERT INTO Sites(SiteURL, BeginString, EndString) " + "VALUES (@URL, @beginstring, @endstring)", conn);
                    cmd.Parameters.AddWithValue("@URL", site.URL);
                    cmd.Parameters.AddWithValue("@beginstring", site.beginString);
                    cmd.Parameters.AddWithValue("@endstring", site.endString);
                    cmd.ExecuteNonQuery();
                }

                conn.Close();
                conn = null;
            }
            catch (Exception e)
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        public static bool DeleteLyrics(TrackData track, string dbPath)
        {
            try
            {
                OleDbConnection conn;

                conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPath);

                OleDbCommand cmd = new OleDbCommand("DELETE " + "FROM Lyrics " + "WHERE Title = @title " + "AND (Artist = @artist OR Album = @album)", conn);
                cmd.Parameters.AddWithValue("@title", track.track);
                cmd.Parameters.AddWithValue("@artist", track.artist);
                cmd.Parameters.AddWithValue("@album", track.album);

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
                conn = null;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the resource LyricsEngine.Lyrics.mdb embedded in this assembly to dbPath,
        /// overwriting any file already there. Any exception, such as a missing resource making the
        /// stream null, returns false.
        /// </summary>
        public static bool CreateDatabase(string dbPath)
        {
            try
            {
                //make an assembly of our project
                Assembly objAssembly;
                objAssembly = Assembly.GetExecutingAssembly();

                //create a stream from the assembly resource
                Stream file = objAssembly.GetManifestResourceStream("LyricsEngine.Lyrics.mdb");

                //create a new file to output the database to
                FileStream outFile = new FileStream(dbPath, FileMode.Create, FileAccess.Write);

                //create a byte array to hold bytes across chunks
                int fileChunkSize = 256;
                byte[] data = new byte[fileChunkSize];

                //read the first chunk, writing it out until end of file
                int fileRead = file.Read(data, 0, fileChunkSize);
                // Read returns 0 only at end of stream, and it may return fewer than 256 bytes
                // before that. This is why each pass writes only fileRead bytes.
                while (fileRead > 0)
                {
                    outFile.Write(data, 0, fileRead);
                    fileRead = file.Read(data, 0, fileChunkSize);
                }

                //close the streams
                file.Close();
                outFile.Close();

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
