/*
 * Checks that a LyricsEngine on an empty folder creates lyrics.mdb there with no sites, and that
 * UpdateSites replaces the stored site list. Results are always read back through a new engine on
 * the same folder.
 */
using System;
using System.Collections;
using System.IO;
using Xunit;

namespace LyricsEngine.Tests
{
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temporary folder,
        /// which Dispose deletes.
        /// </summary>
        string folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void OpeningCreatesTheDatabaseInTheFolderWithNoSites()
        {
            LyricsEngine engine = new LyricsEngine(folder);

            Assert.True(File.Exists(Path.Combine(folder, "lyrics.mdb")));
            Assert.Empty(engine.GetSites());
        }

        [Fact]
        public void SitesAreKeptAndReplaced()
        {
            new LyricsEngine(folder).UpdateSites(new ArrayList {
                new LyricsSite("http://one.example/", "<p>", "</p>"),
                new LyricsSite("http://two.example/", "<!-- a -->", "<!-- b -->") });

            // A fresh engine reads the sites, so the check is on what was stored and not on
            // in-memory state.
            ArrayList sites = new LyricsEngine(folder).GetSites();
            Assert.Equal(new[] { "http://one.example/ | <p> | </p>", "http://two.example/ | <!-- a --> | <!-- b -->" },
                new[] { sites[0].ToString(), sites[1].ToString() });

            new LyricsEngine(folder).UpdateSites(new ArrayList { new LyricsSite("http://three.example/", "[", "]") });
            sites = new LyricsEngine(folder).GetSites();
            // After the second update only its one site remains; the earlier two are not kept.
            Assert.Equal("http://three.example/ | [ | ]", Assert.Single(sites).ToString());
        }
    }
}
