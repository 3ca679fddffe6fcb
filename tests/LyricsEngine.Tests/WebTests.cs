/*
 * Runs LyricsEngine.GetLyrics against the LyricsWeb server, which serves the pages folder under
 * the test's base directory and reads sites from pages/sites.txt. The static constructor starts
 * one server for the class and routes every WebRequest through it as proxy, while each test gets a
 * new temporary folder and engine. Tests cover a web lookup followed by a database hit, filtered
 * track names, skipping a search result without markers, replacing stored lyrics with the next
 * result, two paths that end with no lyrics, and editing and deleting stored lyrics.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace LyricsEngine.Tests
{
    public class WebTests : IDisposable
    {
        /// <summary>
        /// The closing "Lyrics provided by" line names the site that answered; other tests check
        /// that line to tell the sites apart.
        /// </summary>
        const string PaperLanterns = "We hung our paper lanterns\nalong the harbor wall\n\nand counted every ember\nbefore the tide came in\n\nLyrics provided by http://www.lyricshelf.example/";

        static string pages = Path.Combine(AppContext.BaseDirectory, "pages");
        string folder = Directory.CreateTempSubdirectory().FullName;
        LyricsEngine engine;
        TrackData paperLanterns = new TrackData("Marble Harbor", "Paper Lanterns", "Tidewater");

        // The stand-in web starts once, on a free port, as the proxy of every web request.
        static WebTests()
        {
            int port = FreePort();
            new LyricsWeb.LyricsWebServer(port, pages).Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read and released at once.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        public WebTests()
        {
            engine = new LyricsEngine(folder);
            ArrayList sites = new ArrayList();
            foreach (string line in File.ReadAllLines(Path.Combine(pages, "sites.txt")))
            {
                string[] parts = line.Split(" | ");
                sites.Add(new LyricsSite(parts[0], parts[1], parts[2]));
            }
            engine.UpdateSites(sites);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LyricsFoundOnTheWebAreStored()
        {
            // The first lookup has nothing stored, so it comes from the web and is saved.
            EngineResult result = engine.GetLyrics(paperLanterns, true, false);
            Assert.Equal(PaperLanterns, result.lyrics);
            Assert.False(result.isFromDb);

            // The same lookup now finds the saved lyrics.
            result = engine.GetLyrics(paperLanterns, true, false);
            Assert.Equal(PaperLanterns, result.lyrics);
            Assert.True(result.isFromDb);
        }

        [Fact]
        public void ATrackIsFoundThroughItsFilteredNames()
        {
            // The lookup finds the lyrics even though the title carries "(Live)".
            EngineResult result = engine.GetLyrics(new TrackData("Marble Harbor", "Copper Rain (Live)", "Tidewater"), true, false);

            Assert.StartsWith("Copper rain on the station roof\nPennies for the ones who wait\n", result.lyrics);
        }

        [Fact]
        public void ATrackWithNoAlbumIsFoundByArtistAndTitle()
        {
            // The first result has the title but not the markers, so the next one is used.
            EngineResult result = engine.GetLyrics(new TrackData("Quiet Engines", "Velvet Static", ""), true, false);

            Assert.StartsWith("Tune me to the velvet static\n", result.lyrics);
            Assert.EndsWith("Lyrics provided by http://www.versebox.example/", result.lyrics);
        }

        [Fact]
        public void TheNextResultReplacesTheStoredLyrics()
        {
            engine.GetLyrics(paperLanterns, true, false);
            // True as the third argument asks for the next search result, here the versebox site;
            // the lookup after it returns the same text from the database.
            EngineResult next = engine.GetLyrics(paperLanterns, true, true);

            Assert.EndsWith("Lyrics provided by http://www.versebox.example/", next.lyrics);
            Assert.Equal(next.lyrics, engine.GetLyrics(paperLanterns, true, false).lyrics);
        }

        [Fact]
        public void AnUnknownTrackGivesSuccessWithNoLyrics()
        {
            EngineResult result = engine.GetLyrics(new TrackData("Nobody", "Nothing", ""), true, false);

            // Finding nothing still counts as success, with null lyrics.
            Assert.True(result.success);
            Assert.Null(result.lyrics);
        }

        [Fact]
        public void AFailedSearchGivesNoLyrics()
        {
            IWebProxy web = WebRequest.DefaultWebProxy;
            // The proxy points at a port with no listener, so every request fails; it is static
            // and shared with the other tests, hence the restore in finally.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
            try
            {
                Assert.Null(engine.GetLyrics(paperLanterns, true, false).lyrics);
            }
            finally
            {
                WebRequest.DefaultWebProxy = web;
            }
        }

        [Fact]
        public void StoredLyricsCanBeEditedAndDeleted()
        {
            engine.GetLyrics(paperLanterns, true, false);
            engine.UpdateLyrics(paperLanterns, "edited");
            Assert.Equal("edited", engine.GetLyrics(paperLanterns, true, false).lyrics);

            engine.DeleteLyrics(paperLanterns);
            // This lookup fetches the lyrics from the web again and stores them, so
            // DeleteAllLyrics below has a stored entry to remove.
            Assert.False(engine.GetLyrics(paperLanterns, true, false).isFromDb);

            engine.DeleteAllLyrics();
            Assert.False(engine.GetLyrics(paperLanterns, true, false).isFromDb);
        }
    }
}
