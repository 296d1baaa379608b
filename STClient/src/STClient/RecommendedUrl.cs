/*
 * Describes a web address that a contact sent to the session. The sender is not kept in a field:
 * it is stored as the user id of the first entry in Comments, and FromContactId reads it back from
 * there.
 */
using System;
using System.ComponentModel;

namespace STClient
{
    [Serializable]        
    public class RecommendedUrl : ISTUrl
    {
        public event EventHandler CommentAdded;

        public RecommendedUrl ()
		{
            _urlid = 0;
            _url = "";
            _title = "";
		}

        public BindingList<ISTComment> Comments
        {
            get { return _comments; }
        }

        public RecommendedUrl(int urlid, string url, string title, string comment, int nFromContactId)
        {
            _urlid = urlid;
            _url = url;
            _title = title;
            // The first comment records both the sender (nFromContactId) and the text sent with
            // the link, with the recommendation type rtNONE.
            _comments.Add(new CommentInfo(nFromContactId, (ushort)RECOMMEND_TYPES.rtNONE, comment));
        }

        #region Private member variables

        private int _urlid;
        private string _url;
        private string _title;

        private BindingList<ISTComment> _comments = new BindingList<ISTComment>();

        #endregion

        #region Public Properties

        public int FromContactId
        {
            // Reads the sender back from the first comment stored by the five-argument
            // constructor.
            get { return ((CommentInfo)_comments[0])._nUserId; }
        }

        public int UrlId
        {
            get { return _urlid; }
        }
        
        public string Url
        {
            get { return _url; }
        }

        public string Title
        {
            get { return _title; }
        }

        #endregion
    }
}
