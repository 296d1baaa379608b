/*
 * Keeps the clicked URLs of one session, with their comments, in step with the service. Refresh
 * calls Load, which asks ST_GetClickedUrlsForSession for rows above _nMaxClickedUrlId. Load groups
 * consecutive rows by URL id into ClickedUrl objects, each added once through AddUrl into both the
 * binding list and the id dictionary. Refresh then raises NewClickedUrl for the URLs appended
 * beyond the prior count, and the event arguments tell listeners whether a URL arrived after the
 * first load.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using STUtils;

namespace STClient
{
    #region Events

    public class RecommendSummaryEventArgs : EventArgs
    {
        public readonly RecommendedUrl RecommendedUrl;
        public readonly bool IsNew;

        internal RecommendSummaryEventArgs(RecommendedUrl recommendedUrl, bool isNew)
        {
            RecommendedUrl = recommendedUrl;
            this.IsNew = isNew;
        }
    }

    /// <summary>
    /// IsNew is false for URLs delivered by the first load or by a replay, and true for URLs that
    /// arrived in a later Refresh.
    /// </summary>
    public class SearchSummaryEventArgs : EventArgs
    {
        public readonly ClickedUrl ClickedUrl;
        public readonly bool IsNew;

        internal SearchSummaryEventArgs(ClickedUrl clickedUrl, bool isNew)
        {
            ClickedUrl = clickedUrl;
            this.IsNew = isNew;
        }
    }
    #endregion

    /// <summary>
    /// Summary description for SearchSummary.
    /// </summary>
    public sealed class SearchSummary
    {
        #region Public Events

        public event EventHandler<SearchSummaryEventArgs> NewClickedUrl;
        #endregion

        #region Private member variables

        private Session _session = null;
        /// <summary>
        /// The list and the dictionary hold the same ClickedUrl objects. The list gives display
        /// order and index access, and the dictionary gives lookup by URL id.
        /// </summary>
        private BindingList<ClickedUrl> _listClickedUrls = new BindingList<ClickedUrl>();
        private Dictionary<int, ClickedUrl> _mapUrlsClicked = new Dictionary<int, ClickedUrl>();
        /// <summary>
        /// The highest clicked-url id loaded so far, sent to the service so that only later rows
        /// come back; 0 means nothing has been loaded.
        /// </summary>
        private int _nMaxClickedUrlId;
        /// <summary>
        /// False until the first Refresh finishes; it then becomes the IsNew value for URLs
        /// announced later.
        /// </summary>
        private bool _isLoaded;
        #endregion

        #region Constructors

        public SearchSummary(Session session)
        {
            _session = session;
        }

        #endregion     

        #region Public member functions

        public void Refresh(bool firstTime)
        {
            // Once data is held, a firstTime call replays every URL with IsNew false and returns
            // without calling the service, which lets a newly attached listener catch up.
            if (_nMaxClickedUrlId > 0)
            {
                if (firstTime)
                {
                    for (int i = 0; i < GetCountOfClickedUrls(); ++i)
                    {
                        if (NewClickedUrl != null)
                        {
                            NewClickedUrl(this, new SearchSummaryEventArgs(GetNthClickedUrl(i), false));
                        }
                    }
                    return;
                }
            }
            bool fUpdated = false;
            int nNewMaxClcikedUrlId = 0;

            // The count before loading marks where newly appended URLs begin in the list.
            int nNumberOfClickedUrlsPriorLoad = GetCountOfClickedUrls();

            // comment recommendation
            Load(out nNewMaxClcikedUrlId, ref fUpdated);
            // comment recommendation
            if (nNewMaxClcikedUrlId > 0 && _nMaxClickedUrlId < nNewMaxClcikedUrlId || firstTime)
            {
                // && binds before ||, so firstTime alone is enough to enter this block. Otherwise
                // the id must grow: an old maximum of 10 and a new one of 14 sets the maximum to
                // 14.
                _nMaxClickedUrlId = nNewMaxClcikedUrlId;

                // Only URLs appended past the prior count are announced here. A comment added to a
                // URL that is already held raises no NewClickedUrl event.
                for (int i = nNumberOfClickedUrlsPriorLoad; i < GetCountOfClickedUrls(); ++i)
                {
                    if (NewClickedUrl != null)
                    {
                       NewClickedUrl(this, new SearchSummaryEventArgs(GetNthClickedUrl(i), this._isLoaded));
                    }
                }
            }
            _isLoaded = true;
        }
      
        // comment recommendation
        private void Load(out int nNewMaxClcikedUrlId, ref bool fUpdated)
        {
            // The outputs are reset first, so an invalid session returns 0 and false and Refresh
            // leaves its state as it was.
            fUpdated = false;
            nNewMaxClcikedUrlId = 0;

            if (!Session.IsValid(_session))
                return;
            
            // comment recommendation
            DataSet ds = Globals.g_oSTService.ST_GetClickedUrlsForSession(_session.Id, _nMaxClickedUrlId,
                out nNewMaxClcikedUrlId);

            if (ds != null)
            {
                // comment recommendation
                if (ds.Tables[0].Rows.Count > 0 && nNewMaxClcikedUrlId > _nMaxClickedUrlId)
                {
                    int lastUrlId = 0;
                    ClickedUrl curlLast = null;

                    // Rows for the same URL are expected next to each other. Example: rows with
                    // URL ids 7, 7, 9, where 9 is already held. Row 1 creates a new ClickedUrl for
                    // 7 with its comment, and row 2 adds a second comment to it. At row 3, URL 7
                    // is added to the summary, the stored URL 9 becomes current, and the row's
                    // comment is added to it.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // urlId
                        int nUrlId = Convert.ToInt32(dr[2]);
                        // For a URL already held, any pending new URL is added first. Setting
                        // lastUrlId to the current id then sends this row to the else branch,
                        // which adds its comment to the stored object.
                        if (_session.SearchSummary.FUrlExists(nUrlId))
                        {
                            // A new url read just before is added before a known one takes its place.
                            if (curlLast != null)
                            {
                                _session.SearchSummary.AddUrl(lastUrlId, curlLast);
                            }
                            curlLast = _session.SearchSummary.GetClickedUrl(nUrlId);
                            lastUrlId = nUrlId;
                        }
                        // The URL id differs from the previous row: the pending URL is added and a
                        // new ClickedUrl is started from this row.
                        if (lastUrlId != nUrlId)
                        {
                            if (curlLast != null)
                            {
                                // add clicked url to session summary class
                                _session.SearchSummary.AddUrl(lastUrlId, curlLast);
                            }

                            curlLast = null;

                            string url = Convert.ToString(dr[4]);
                            string title = Convert.ToString(dr[5]);
                            string keywords = Convert.ToString(dr[6]);
                            string comment = Convert.ToString(dr[7]);

                            Int32 nUserId = Convert.ToInt32(dr[1]);
                            Int32 nClickedUrlId = Convert.ToInt32(dr[0]);
                            UInt16 nRecTypeId = Convert.ToUInt16(dr[3]);

                            curlLast = new ClickedUrl(nUrlId, title, url);
                            curlLast.AddComment(nClickedUrlId, nUserId, nRecTypeId, comment);

                            lastUrlId = nUrlId;
                            fUpdated = true;
                        }
                        
                        else                            
                        {

                            Int32 nClickedUrlId = Convert.ToInt32(dr[0]);
                            // This row belongs to the current URL. A clicked-url id that is
                            // already present is skipped, so overlapping rows do not add duplicate
                            // comments.
                            if (!curlLast.FCommentExists(nClickedUrlId))
                            {
                                string comment =  Convert.ToString(dr[7]);
                                Int32 nUserId = Convert.ToInt32(dr[1]);
                                UInt16 nRecTypeId = Convert.ToUInt16(dr[3]);

                                curlLast.AddComment(nClickedUrlId, nUserId, nRecTypeId, comment);
                                fUpdated = true;
                            }
                        }
                    }
                    // The last pending URL is added here unless it is one the summary already
                    // holds.
                    if (curlLast != null && !FUrlExists(curlLast.UrlId))
                    {
                        AddUrl(lastUrlId, curlLast);
                        fUpdated = true;
                    }
                }
                ds = null;
            }
        }

        // summary
        private void ClearUrls()
        {
            // Resetting the maximum id and _isLoaded makes the next Refresh reload everything and
            // treat it as a first load.
            _mapUrlsClicked.Clear();
            _listClickedUrls.Clear();
            _nMaxClickedUrlId = 0;
            _isLoaded = false;
        }

        public bool FUrlExists(int urlId)
        {
            return _mapUrlsClicked.ContainsKey(urlId);
        }

        public ClickedUrl GetClickedUrl(int urlId)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown id, so callers
            // check FUrlExists first, as Load does.
            return _mapUrlsClicked[urlId];
        }

        public int GetCountOfClickedUrls()
        {
            return _listClickedUrls.Count;
        }

        public ClickedUrl GetNthClickedUrl(int nIndex)
        {
            if (nIndex >= 0 && nIndex < _listClickedUrls.Count)
                return _listClickedUrls[nIndex];
            return null;
        }

        public CommentInfo GetNthCommentForNthClickedUrl(int nIndex, int nthComment)
        {
            if (nIndex >= 0 && nIndex < _listClickedUrls.Count)
            {
                return _listClickedUrls[nIndex].GetNthComment(nthComment);
            }
            return null;
        }

        public BindingList<ISTComment> GetAllCommentsForNthClickedUrl(int nIndex, int nthComment)
        {
            if (nIndex >= 0 && nIndex < _listClickedUrls.Count)
            {
                return _listClickedUrls[nIndex].Comments;
            }
            return null;
        }

        public void AddUrl(int urlId, ClickedUrl objClickedUrl)
        {
            // A repeated URL id is ignored and the first object stored for it is kept.
            if (!_mapUrlsClicked.ContainsKey(urlId))
            {
                _mapUrlsClicked[urlId] = objClickedUrl;
                _listClickedUrls.Add(_mapUrlsClicked[urlId]);                
            }
        }

        public void AddCommentToUrl(int urlId, int nClickedUrlId, int nUserId, ushort nRecTypeId, string comment)
        {
            // A comment for a URL id that is not held is dropped without error.
            if (_mapUrlsClicked.ContainsKey(urlId))
            {
                ClickedUrl url = _mapUrlsClicked[urlId];
                url.AddComment(nClickedUrlId, nUserId, nRecTypeId, comment);
            }
        }

        public void EmitSummaryHtml()
        {
        }
        #endregion
    }
}
