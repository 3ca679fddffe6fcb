/*
 * Holds the artist, track and album strings used as a lookup key, and a lyrics site as a URL plus
 * the text markers around lyrics on its pages. FilterTrackData gives a copy with bracketed
 * sections stripped, which the engine searches when the raw names find nothing.
 */
namespace LyricsEngine
{
    public class TrackData
    {
        string Artist;
        string Track;
        string Album;

        public string artist
        {
            get
            {
                return Artist;
            }
            set
            {
                Artist = value;
            }
        }

        public string track
        {
            get
            {
                return Track;
            }
            set
            {
                Track = value;
            }
        }

        public string album
        {
            get
            {
                return Album;
            }
            set
            {
                Album = value;
            }
        }

        public TrackData(string artist, string track, string album)
        {
            Artist = artist;
            Track = track;
            Album = album;
        }

        public TrackData()
        {
            Artist = "";
            Track = "";
            Album = "";
        }

        /// <summary>
        /// Artist loses only parenthesized text, while track and album lose (), [] and {} sections.
        /// For example, the track "Song (Live) [Remix]" becomes "Song  " with its spaces kept.
        /// Every filter is called with keepIfError true, so an unpaired bracket leaves that string
        /// unchanged. If anything throws, this object itself is returned, not a copy.
        /// </summary>
        public TrackData FilterTrackData()
        {
            try
            {
                string newartist = Artist, newtrack = Track, newalbum = Album;
                newartist = StringFilter.StringFilter.FilterParentheses(true, newartist);

                newtrack = StringFilter.StringFilter.FilterParentheses(true, newtrack);
                newtrack = StringFilter.StringFilter.FilterBrackets(true, newtrack);
                newtrack = StringFilter.StringFilter.FilterBraces(true, newtrack);

                newalbum = StringFilter.StringFilter.FilterBraces(true, newalbum);
                newalbum = StringFilter.StringFilter.FilterBrackets(true, newalbum);
                newalbum = StringFilter.StringFilter.FilterParentheses(true, newalbum);

                return new TrackData(newartist, newtrack, newalbum);
            }
            catch
            {
                return this;
            }
        }
    }

    public class LyricsSite
    {
        /// <summary>
        /// The downloaded page has its line breaks removed before the markers are searched. The
        /// lyrics are the text between the first beginString and the next endString after it.
        /// </summary>
        public string URL, beginString, endString;
        
        public LyricsSite(string url, string begin, string end)
        {
            URL = url;
            beginString = begin;
            endString = end;
        }

        public override string ToString()
        {
            return URL + " | " + beginString + " | " + endString;
        }
    }
}
