// Stands in for Internet Explorer's mshtml type library: a document is only its URL and title.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        string url { get; set; }
        string title { get; set; }
    }

    public class HTMLDocumentClass : IHTMLDocument2
    {
        public HTMLDocumentClass(string url, string title)
        {
            this.url = url;
            this.title = title;
        }

        public string url { get; set; }
        public string title { get; set; }
    }
}
