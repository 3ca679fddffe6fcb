// Stand-in for the web that the lyrics engine reaches: the search service at search.msn.com,
// which is gone, and the lyric sites. It is a small HTTP server that the engine uses as its HTTP
// proxy, so the engine's URLs stay as they are. It answers searches from the pages it holds, and
// serves those pages: the file <pages folder>/<host><path>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace LyricsWeb
{
    public class LyricsWebServer
    {
        HttpListener listener = new HttpListener();
        string pagesFolder;

        public LyricsWebServer(int port, string pages)
        {
            pagesFolder = pages;
            listener.Prefixes.Add("http://+:" + port + "/");
        }

        /// <summary>
        /// Usage: LyricsWeb PORT [pagesFolder]; the pages folder defaults to the shipped pages.
        /// </summary>
        public static void Main(string[] args)
        {
            string pages = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "pages");
            new LyricsWebServer(int.Parse(args[0]), pages).Start();
            Console.WriteLine("Serving " + pages + " on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Uri url = context.Request.Url;
                string file = Path.Combine(pagesFolder, url.Host + url.AbsolutePath);
                byte[] body = null;

                if (url.Host == "search.msn.com" && url.AbsolutePath == "/results.aspx")
                {
                    body = Encoding.UTF8.GetBytes(Search(HttpUtility.ParseQueryString(url.Query)["q"]));
                }
                else if (File.Exists(file))
                {
                    body = File.ReadAllBytes(file);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }

                if (body != null)
                {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// Answers with one url element for each page that matches the query, in URL order.
        /// </summary>
        string Search(string query)
        {
            List<string> tokens = new List<string>();
            foreach (Match m in Regex.Matches(query, @"intitle:\s*(""[^""]*""|[^\s()]+)|[()]|[^\s()]+"))
            {
                tokens.Add(m.Value);
            }

            List<string> urls = new List<string>();
            foreach (string host in Directory.GetDirectories(pagesFolder))
            {
                foreach (string file in Directory.GetFiles(host, "*", SearchOption.AllDirectories))
                {
                    urls.Add("http://" + Path.GetRelativePath(pagesFolder, file).Replace('\\', '/'));
                }
            }
            urls.Sort(StringComparer.Ordinal);

            StringBuilder answer = new StringBuilder("<results>");
            foreach (string url in urls)
            {
                string page = File.ReadAllText(Path.Combine(pagesFolder, url.Substring(7)));
                string title = Regex.Match(page, "<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value;
                int i = 0;

                if (Matches(tokens, ref i, new Uri(url).Host, title, false))
                {
                    answer.Append("<url>" + url + "</url>");
                }
            }
            return answer + "</results>";
        }

        /// <summary>
        /// Evaluates the terms from tokens[i] to the closing parenthesis or the end: at the top
        /// level every term must match, in a parenthesised group any of its OR'ed terms.
        /// </summary>
        static bool Matches(List<string> tokens, ref int i, string host, string title, bool group)
        {
            bool all = true, any = false;

            while (i < tokens.Count && tokens[i] != ")")
            {
                string token = tokens[i++];
                bool match;

                if (token == "OR")
                {
                    continue;
                }
                if (token == "(")
                {
                    match = Matches(tokens, ref i, host, title, true);
                    i++;
                }
                else if (token.StartsWith("site:"))
                {
                    string site = token.Substring(5);
                    match = new Uri(site.Contains("://") ? site : "http://" + site).Host == host;
                }
                else
                {
                    string text = Regex.Replace(token, @"^intitle:\s*", "").Trim('"');
                    match = title.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
                }

                all &= match;
                any |= match;
            }

            return group ? any : all;
        }
    }
}
