using System;
using System.Collections;
using System.IO;
using LyricsEngine;

namespace LyricsExample
{
    class Program
    {
        /// <summary>
        /// Usage: LyricsExample dataFolder sitesFile artist track [album]. Each line of sitesFile is
        /// a site as LyricsSite.ToString prints it: "url | begin | end".
        /// </summary>
        static void Main(string[] args)
        {
            Directory.CreateDirectory(args[0]);
            LyricsEngine.LyricsEngine engine = new LyricsEngine.LyricsEngine(args[0]);

            ArrayList sites = new ArrayList();
            foreach (string line in File.ReadAllLines(args[1]))
            {
                string[] parts = line.Split(" | ");
                sites.Add(new LyricsSite(parts[0], parts[1], parts[2]));
            }
            engine.UpdateSites(sites);

            EngineResult result = engine.GetLyrics(new TrackData(args[2], args[3], args.Length > 4 ? args[4] : ""), true, false);

            Console.WriteLine(result.lyrics ?? "No lyrics found.");
            Console.WriteLine(result.isFromDb ? "(from the database)" : "(from the web)");
        }
    }
}
