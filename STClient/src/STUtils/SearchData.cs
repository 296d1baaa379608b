using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using STClient;

namespace STUtils {

	public class SearchData {
		/// <summary>
		/// event handler for new search data
		/// </summary>
		public event EventHandler<SearchDataEventArgs> NewSearchData;

		public SearchResultPage _objSearchResultPage = new SearchResultPage();
		public readonly BindingList<STSearchData> ListSTSSData = new BindingList<STSearchData>();
		public readonly BindingList<STSearchData> ListSTMESData = new BindingList<STSearchData>();

		private Session _session;
		private Int32 _maxSSDId;
		private Int32 _maxMESDId;
		private Boolean _isMSSearchDataLoaded = false;
		private Boolean _isSplitSearchDataLoaded = false;

		public SearchData(Session session) {
			_session = session;
		}

		public class SearchDataEventArgs : EventArgs {
			public readonly STSearchData SearchData;
			public readonly Boolean IsNew;

			internal SearchDataEventArgs(STSearchData searchData, Boolean isNew) {
				SearchData = searchData;
				IsNew = isNew;
			}
		}

		public void Refresh() {
			if (Session.IsValid(_session)) {
				Int32 nNewMaxSSDId;
				Boolean fLoadedSSS = false;
				Int32 nNewMaxMESDId;
				Boolean fLoadedME = false;

				LoadSplitSearchData(out nNewMaxSSDId, ref fLoadedSSS);
				LoadMESearchData(out nNewMaxMESDId, ref fLoadedME);
			}
		}

		// Load new search data
		private void LoadMESearchData(out Int32 nNewMaxMESDId, ref Boolean fUpdated) {
			// Index 0 is always a placeholder entry with id 0, added once, so a bound list shows a
			// prompt before any result exists.
			if (ListSTMESData.Count == 0) {
				STSearchData sd = new STSearchData(STSearchType.eMESearch, 0, 0, 0, "Choose multi-engine search result", 0, 0);
				ListSTMESData.Add(sd);
			}
			fUpdated = false;
			nNewMaxMESDId = 0;
			if (Session.IsValid(_session)) {
				// Only rows above _maxMESDId are requested; nNewMaxMESDId returns the highest id
				// the service holds, so after a fetch that returns ids 4..7 with _maxMESDId at 3,
				// the next Refresh asks from 7.
				System.Data.DataSet ds = Globals.g_oSTService.ST_GetMESearchDataForSession(_session.Id, Globals.g_oSTLogin.STUserInfo.Id, _maxMESDId, out nNewMaxMESDId);
				if (ds != null) {
					if (ds.Tables[0].Rows.Count > 0) {
						// Rows are added only if the reported max id grew; rows returned without a
						// higher max are dropped and the cursor does not move.
						if (nNewMaxMESDId > _maxMESDId) {
							_maxMESDId = nNewMaxMESDId;
							foreach (System.Data.DataRow row in ds.Tables[0].Rows) {
								STSearchData sd = new STSearchData(
									STSearchType.eMESearch,
									Convert.ToInt32(row[0]), /* SearchId */
									Convert.ToInt32(row[1]), /* SearchType */
									Convert.ToInt32(row[2]), /* SearchUserId */
									Convert.ToString(row[3]), /* SearchQuery */
									Convert.ToUInt16(row[4]), /* NumHitDocs */
									0);
								ListSTMESData.Add(sd);
								if (NewSearchData != null) {
									// IsNew is false for every row from the first successful fetch
									// and true afterwards, so listeners can tell the initial
									// backlog from later arrivals. The sender is always null.
									NewSearchData(null, new SearchDataEventArgs(sd, _isMSSearchDataLoaded));
								}
							}
							ds = null;
							fUpdated = true;
						}
					}
				}
				// Set even when the fetch returned nothing, so an empty first load still makes all
				// later rows count as new.
				_isMSSearchDataLoaded = true;
			}
		}

		private void LoadSplitSearchData(out Int32 nNewMaxSSDId, ref Boolean fUpdated) {
			// Placeholder at index 0 with id 0, added only while the list is empty.
			if (ListSTSSData.Count == 0) {
				STSearchData sd = new STSearchData(STSearchType.eSplitSearch, 0, 0, 0, "Choose split search result", 0, 0);
				ListSTSSData.Add(sd);
			}
			fUpdated = false;
			nNewMaxSSDId = 0;
			if (Session.IsValid(_session)) {
				// Same incremental cursor as the multi-engine load, kept separately in _maxSSDId.
				System.Data.DataSet ds = Globals.g_oSTService.ST_GetSplitSearchDataForSession(_session.Id, Globals.g_oSTLogin.STUserInfo.Id, _maxSSDId, out nNewMaxSSDId);
				if (ds != null) {
					if (ds.Tables[0].Rows.Count > 0) {
						if (nNewMaxSSDId > _maxSSDId) {
							_maxSSDId = nNewMaxSSDId;
							foreach (System.Data.DataRow row in ds.Tables[0].Rows) {
								STSearchData sd = new STSearchData(
									STSearchType.eSplitSearch,
									Convert.ToInt32(row[0]), /* SearchId */
									Convert.ToInt32(row[1]), /* SearchType */
									Convert.ToInt32(row[2]), /* SearchUserId */
									Convert.ToString(row[3]), /* SearchQuery */
									Convert.ToUInt16(row[4]), /* NumHitDocs */
									Convert.ToInt32(row[5])); /* SplitSearchId */
								ListSTSSData.Add(sd);
								if (NewSearchData != null) {
									// IsNew becomes true only after the first load for this list
									// has completed.
									NewSearchData(null, new SearchDataEventArgs(sd, _isSplitSearchDataLoaded));
								}
							}
							ds = null;
							fUpdated = true;
						}
					}
				}
				_isSplitSearchDataLoaded = true;
			}
		}

		public Int32 FindIdxOfSSData(Int32 queryId) {
			for (Int32 i = 0; i < ListSTSSData.Count; ++i) {
				// The type check skips the placeholder only when queryId is not 0; a queryId of 0
				// can match it.
				if (ListSTSSData[i].QueryId == queryId && ListSTSSData[i].SearchType == STSearchType.eSplitSearch) {
					return i;
				}
			}
			return -1;
		}

		public Int32 FindIdxOfSMESData(Int32 queryId, IUserInfo user) {
			for (Int32 i = 0; i < ListSTMESData.Count; ++i) {
				// Multi-engine entries are matched by both query id and the searching user, so the
				// same query id from two users gives two entries.
				if (ListSTMESData[i].QueryId == queryId && ListSTMESData[i].SeacrhUserId == user.Id && ListSTMESData[i].SearchType == STSearchType.eMESearch) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Delete all search results for this process. These will be cached files 
		/// which we can't delete as they will be in use.
		/// </summary>
		public static void DeleteSearchResultFiles() {
			List<string> fnames = new List<string>();
			// Only files prefixed with this process id are matched, so other running instances
			// keep their cached pages.
			string sPId = Convert.ToString(Globals.GetCurrentProcessId());

			/* delete both mixed and split search results */

			fnames.AddRange(Directory.GetFiles(Globals.g_PathToAppData, sPId + "_*.htm"));
			foreach (string fname in fnames) {
				try {
					// Files still open are skipped silently; deletion is best effort.
					File.Delete(fname);
				} catch (Exception) {
				}
			}
		}

		// Return the file name for displaying the search result.
		public string GetSearchResultFileName(Boolean fSSResult, Int32 nId) {
			string sPId = Convert.ToString(Globals.GetCurrentProcessId());
			if (fSSResult) {
				// The process, user and session ids in the name keep pages from different
				// processes, users and sessions apart; the "_SS_" and "_ME_" parts keep split and
				// multi-engine pages with equal ids apart.
				return sPId + "_" + Globals.g_oSTLogin.STUserInfo.Id + "_" + _session.Id + "_SS_" + nId + ".htm";
			} else {
				return sPId + "_" + Globals.g_oSTLogin.STUserInfo.Id + "_" + _session.Id + "_ME_" + nId + ".htm";
			}
		}

		/// <summary>
		/// Return the path that we should use for split search results. This combines 
		/// the users appData path and the ID of the search result requested
		/// </summary>
		public Boolean FetchSSearchResultPage(string query, Int32 nId, Int32 nSSId, out string url) {
			string fname = "";
			try {
				fname = GetSearchResultFileName(true, nSSId);
				// A name already in the cache means the page was generated before, so it is not
				// rebuilt.
				if (Globals.g_htSrchResultsPageNameCache.Contains(fname)) {
					url = Path.Combine(Globals.g_PathToAppData, fname);
					return true;
				}
				// The name is cached before the page is generated, and taken out again if the
				// generation fails, so that a later call builds the page again.
				Globals.g_htSrchResultsPageNameCache.Add(fname, null);
				fname = Path.Combine(Globals.g_PathToAppData, fname);
				_objSearchResultPage.DoSplitSearch(fname, "Split Search results for " + query, query, nId, nSSId);
			} catch (Exception) {
				_objSearchResultPage.CloseFailedPage();
				Globals.g_htSrchResultsPageNameCache.Remove(Path.GetFileName(fname));
				fname = null;
			}
			// On a new page this returns false with the full path; after an exception, url is
			// null.
			url = fname;
			return false;
		}

		/// <summary>
		/// Return the path that we should use for split search results. This combines 
		/// the users appData path and the ID of the search result requested
		/// </summary>
		public String FetchSplitSearchResultPage(SearchQueryInfo sqi, IUserInfo userInfo) {
			string fname = "";
			try {
				fname = GetSearchResultFileName(true, sqi.QueryId);
				if (Globals.g_htSrchResultsPageNameCache.Contains(fname)) {
					return Path.Combine(Globals.g_PathToAppData, fname);
				}
				Globals.g_htSrchResultsPageNameCache.Add(fname, null);
				fname = Path.Combine(Globals.g_PathToAppData, fname);
				_objSearchResultPage.DoSearch(fname, "Split Search results for " + sqi.SearchQuery, sqi, userInfo);
			} catch {
				// A page that failed is built again by a later call.
				_objSearchResultPage.CloseFailedPage();
				Globals.g_htSrchResultsPageNameCache.Remove(Path.GetFileName(fname));
				fname = "";
			}
			// Returns the full path, or an empty string if the page could not be built.
			return fname;
		}
	}
}
