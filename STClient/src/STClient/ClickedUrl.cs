/*
 * Holds one clicked web address together with the comments left on it, and keeps the comments in
 * two structures that share the same objects. AddComment is the only way comments get in. It
 * ignores a clicked-url id it has already seen, appends new comments to the Comments binding list
 * in arrival order, and raises CommentAdded. FCommentExists and GetNthComment read those
 * structures back for the loading and summary code.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace STClient
{
	/// <summary>
	/// Summary description for ClickedUrl.
	/// </summary>
    [Serializable]
    public class ClickedUrl : ISTUrl
    {
        /// <summary>
        /// Raised by AddComment, and only when the clicked-url id was not already stored, so
        /// repeated loads of the same rows do not fire it again.
        /// </summary>
        public event EventHandler CommentAdded;   
        
        #region Private member variables

        private int _urlId;
        private string _title;
        private string _url;
        /// <summary>
        /// Every CommentInfo in this list is also a value in _htClikedUrlComment. The list keeps
        /// arrival order for binding and indexing, and the dictionary rejects a second comment for
        /// the same clicked-url id.
        /// </summary>
        private BindingList<ISTComment> _listCommentInfos = new BindingList<ISTComment>();
        // comment recommendation
        private Dictionary<int, CommentInfo> _htClikedUrlComment;
        #endregion

        public BindingList<ISTComment> Comments
        {
            get { return _listCommentInfos; }
        }
        #region Constructors

        public ClickedUrl(int urlId, string title, string url)
        {
            _urlId = urlId;
            _title = title;
            _url = url;

        }

        #endregion

        #region Public Properties

        public int UrlId
        {
            get { return _urlId; }
        }

        #endregion
        #region Public Member Functions
        // comment recommendation
        public bool FCommentExists(Int32 curlId)
        {
            // The dictionary is created on the first AddComment, so a null dictionary means no
            // comment has been added and the answer is false.
            return _htClikedUrlComment != null && _htClikedUrlComment.ContainsKey(curlId);
        }

        public CommentInfo GetNthComment(int nIndex)
        {
            // An index outside 0..Count-1 gives null instead of throwing; the summary loops stay
            // within GetCountOfComments.
            if (nIndex >= 0 && nIndex < _listCommentInfos.Count)
                return (CommentInfo)_listCommentInfos[nIndex];
            return null;
        }

        public int GetCountOfComments()
        {
            return _listCommentInfos.Count;
        }

        /// <summary>
        /// Keyed by nClickedUrlId, not by user. Two calls with ids 5 and 5 store one comment, while
        /// ids 5 and 6 store two, even from the same user.
        /// </summary>
        public void AddComment(int nClickedUrlId, int nUserId, UInt16 nRecTypeId, string comment)
        {
            if (_htClikedUrlComment == null)
            {
                _htClikedUrlComment = new Dictionary<int, CommentInfo>();
            }
            if (!_htClikedUrlComment.ContainsKey(nClickedUrlId))
            {
                CommentInfo cmt = new CommentInfo(nUserId, nRecTypeId, comment);

                _htClikedUrlComment[nClickedUrlId] = cmt;
                // The instance just stored in the dictionary is appended, so the list and the
                // dictionary hold the same object.
                _listCommentInfos.Add(_htClikedUrlComment[nClickedUrlId]);

                if (CommentAdded != null)
                {
                    CommentAdded(this, EventArgs.Empty);
                }
            }
        }

        public string Title
        {
            get { return _title; }
        }

        public string Url
        {
            get { return _url; }
        }
        #endregion
    }
}
