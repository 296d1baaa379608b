// Stands in for the outside web services that cannot be had here: the search engines that the
// searchers ask for results, and the Live contacts service. A small HTTP server on 127.0.0.1 that
// the program reaches as its default proxy (engines) or by setting (contacts).
//   GET /<user>/LiveContacts/Contacts  -> that user's address book from contacts.xml
//   GET any URL with q=, p= or search= -> RSS 2.0 results for the query's words from corpus.txt
// Usage: mono web.exe PORT [DATA_FOLDER]   (the data files beside web.exe by default)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;

namespace WebStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = args.Length > 1 ? args[1] : AppDomain.CurrentDomain.BaseDirectory;
            Start(int.Parse(args[0]), data);
            Console.WriteLine("web stand-in listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static TcpListener Start(int port, string dataFolder)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() => {
                while (true) {
                    TcpClient client;
                    try {
                        client = listener.AcceptTcpClient();
                    } catch (SocketException) {
                        return;
                    } catch (ObjectDisposedException) {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(_ => Serve(client, dataFolder));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Serve(TcpClient client, string dataFolder)
        {
            using (client)
            using (NetworkStream stream = client.GetStream()) {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) {
                }
                string status = "200 OK", body;
                try {
                    body = Answer(request.Length > 1 ? request[1] : "/", dataFolder);
                } catch (Exception e) {
                    status = "500 Internal Server Error";
                    body = e.Message;
                }
                byte[] content = Encoding.UTF8.GetBytes(body);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: "
                    + content.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(content, 0, content.Length);
            }
        }

        /// <summary>The answer to a GET of the target, an absolute URL (as a proxy gets it) or a path.</summary>
        public static string Answer(string target, string dataFolder)
        {
            Uri uri = new Uri(new Uri("http://127.0.0.1/"), target);
            string[] segments = uri.AbsolutePath.Trim('/').Split('/');
            if (segments.Length == 3 && segments[1] == "LiveContacts" && segments[2] == "Contacts")
                return Contacts(Uri.UnescapeDataString(segments[0]), Path.Combine(dataFolder, "contacts.xml"));
            var query = HttpUtility.ParseQueryString(uri.Query);
            string words = query["q"] ?? query["p"] ?? query["search"] ?? "";
            return Results(words, File.ReadAllLines(Path.Combine(dataFolder, "corpus.txt")));
        }

        /// <summary>The user's address book: the AddressBook element of contacts.xml whose Owner is the user.</summary>
        static string Contacts(string user, string file)
        {
            XmlDocument books = new XmlDocument();
            books.Load(file);
            StringBuilder answer = new StringBuilder("<LiveContacts><Contacts>");
            foreach (XmlElement book in books.DocumentElement.SelectNodes("AddressBook"))
                if (string.Equals(book.GetAttribute("Owner"), user, StringComparison.OrdinalIgnoreCase))
                    answer.Append(book.InnerXml);
            return answer.Append("</Contacts></LiveContacts>").ToString();
        }

        /// <summary>
        /// RSS of the corpus pages (lines "url TAB title TAB description") that contain any of the
        /// query's words, those that contain the most words first.
        /// </summary>
        static string Results(string query, string[] corpus)
        {
            string[] words = query.ToLowerInvariant().Split(new[] { ' ', '+', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var pages = corpus.Select(line => line.Split('\t')).Where(page => page.Length == 3)
                .Select(page => new { page, score = words.Count(w => string.Join(" ", page).ToLowerInvariant().Contains(w)) })
                .Where(hit => hit.score > 0).OrderByDescending(hit => hit.score);
            StringBuilder rss = new StringBuilder("<rss version=\"2.0\"><channel><title>" + SecurityElement.Escape(query) + "</title>");
            foreach (var hit in pages)
                rss.Append("<item><title>" + SecurityElement.Escape(hit.page[1]) + "</title><link>" + SecurityElement.Escape(hit.page[0])
                    + "</link><description>" + SecurityElement.Escape(hit.page[2]) + "</description></item>");
            return rss.Append("</channel></rss>").ToString();
        }
    }
}
