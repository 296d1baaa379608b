using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Xml;
using STClient;

namespace SearchUtils
{
    public enum SEARCH_ENGINE_IDS : ushort
    {
        LIVE_SE_ID = 1,
    }

    /// <summary>
    /// Query record type ids, as STSearchType numbers them.
    /// </summary>
    public enum QueryRecordTypes : ushort
    {
        RecordTypesOptInSearchCommand = STSearchType.eMESearch,
    }

    /// <summary>
    /// A member of a multi-engine search and the engine that member searches with.
    /// </summary>
    public struct MEContactSearchEngInfo
    {
        public int _contactId;
        public ushort _searchEngineId;
    }

    public class SearchResult
    {
        private string _url;
        private string _title;
        private string _description;

        public SearchResult(string url, string title, string description)
        {
            _url = url;
            _title = title;
            _description = description;
        }

        public string Url { get { return _url; } }
        public string Title { get { return _title; } }
        public string Description { get { return _description; } }
    }

    public class SearchResultList
    {
        private List<SearchResult> _results = new List<SearchResult>();

        public int Count
        {
            get { return _results.Count; }
        }

        public SearchResult this[int index]
        {
            get { return _results[index]; }
        }

        public void Add(SearchResult result)
        {
            _results.Add(result);
        }
    }

    /// <summary>
    /// Asks a search engine for results over HTTP: the engine's URL as the service lists it with
    /// the query appended, answered as an RSS 2.0 feed whose items are the results in rank order.
    /// </summary>
    public class GenericSearcher
    {
        private string _engineName;
        private IWebProxy _proxy;

        /// <param name="proxy">null for the default proxy of the configuration.</param>
        public GenericSearcher(string engineName, IWebProxy proxy)
        {
            _engineName = engineName;
            _proxy = proxy;
        }

        /// <summary>
        /// Appends at most count results to list.
        /// </summary>
        public void DoWebSearch(int count, string query, ref SearchResultList list)
        {
            SearchEngineInfo engine = Globals.GetSearchEngine(_engineName);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(engine.Url + HttpUtility.UrlEncode(query));
            if (_proxy != null)
            {
                request.Proxy = _proxy;
            }
            using (WebResponse response = request.GetResponse())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(response.GetResponseStream());
                foreach (XmlNode item in doc.SelectNodes("/rss/channel/item"))
                {
                    if (count-- <= 0)
                    {
                        break;
                    }
                    XmlNode description = item["description"];
                    list.Add(new SearchResult(item["link"].InnerText, item["title"].InnerText, description == null ? "" : description.InnerText));
                }
            }
        }
    }

    public class LiveSearcher : GenericSearcher
    {
        public LiveSearcher(IWebProxy proxy) : base("LIVE", proxy) { }
    }

    public class GoogleSearcher : GenericSearcher
    {
        public GoogleSearcher(IWebProxy proxy) : base("GOOGLE", proxy) { }
    }

    public class YahooSearcher : GenericSearcher
    {
        public YahooSearcher(IWebProxy proxy) : base("YAHOO", proxy) { }
    }
}
