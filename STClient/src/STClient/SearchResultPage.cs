/*
 * Writes search-result pages to files and sends a session summary by email. DoSplitSearch and
 * DoSearch each open a StreamWriter into _txtWriteResults. They then call CreateHeader,
 * CreateSearchResultLink once per chosen result, and CreateFooter, all of which write through that
 * shared field, and finally flush, close and null it. EmitSummaryHtml works apart from the writer:
 * it reads the active session's clicked URLs and their comments from Globals and builds an HTML
 * and a plain-text version. It sends them through MAPI and falls back to a mailto link opened by
 * the desktop when the MAPI session cannot be started.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using System.Web;
using STUtils;

namespace STClient
{	
	public class SearchResultPage
	{					
		/// <summary>
		/// Set only while a page is being written; each Create method checks it for null before
		/// writing, so calls made outside a search write nothing.
		/// </summary>
		protected TextWriter _txtWriteResults = null;        
        
        #region HTML member functions
        /// <summary>
        /// Opens the document, the body and an 800-pixel outer table with a heading row, then
        /// leaves a nested table open so that result rows can go into it. CreateFooter closes these
        /// in reverse order. All four inputs are HTML-encoded before they are placed in the page.
        /// </summary>
        private void CreateHeader(String title, String query, String engine, String user)
        {
            StringBuilder sb = new StringBuilder();            
            sb.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\n");
            sb.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\">\n");
            sb.Append("<head><title>" + HttpUtility.HtmlEncode(title) + "</title></head>\n");
            sb.Append("<body>\n");

            sb.Append("<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\" width=\"800\">\n");
            sb.Append("<tr><td><h3>Split search results for the query \"<b>" + HttpUtility.HtmlEncode(query) + "</b>\" from <i>" + HttpUtility.HtmlEncode(engine) + "</i> sent by " + HttpUtility.HtmlEncode(user) + "</h3></td></tr>\n");
            sb.Append("<tr>\n");
            sb.Append("<td>\n");
            sb.Append("<table>\n");

            if (_txtWriteResults != null)
                _txtWriteResults.Write(sb.ToString());
        }

        /// <summary>
        /// Closes the nested table, its cell and row, the outer table and the body, matching
        /// exactly what CreateHeader left open.
        /// </summary>
        private void CreateFooter()
        {
            // setup ending
            StringBuilder sb = new StringBuilder();            
            sb.Append("</table>\n");  
            sb.Append("</td>\n");
            sb.Append("</tr>\n");
            sb.Append("</table>\n");

            // add closing tags
            sb.Append("</body>\n");            

            if (_txtWriteResults != null)
                _txtWriteResults.Write(sb.ToString());
        }

        /// <summary>
        /// One table row per result: the title as a link, the description below it, then the
        /// address in green. The address is attribute-encoded inside href and text-encoded where it
        /// is shown.
        /// </summary>
        private void CreateSearchResultLink(String url, String title, String desc)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<tr><td>");
            sb.Append("<span style=\"font-family:Arial,Sans-Serif;font-size:12pt\"><a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">" + HttpUtility.HtmlEncode(title) + "</a><br/>" +
                    "<span style=\"font-size:10pt\">" + HttpUtility.HtmlEncode(desc) + "<br/>" +
                    "<span style=\"color:Green\">" + HttpUtility.HtmlEncode(url) + "<br/></span></span></span>");
            sb.Append("</td></tr>");
            if (_txtWriteResults != null)
                _txtWriteResults.Write(sb.ToString());
        }

        // A page whose search failed is still open; it is closed so that it can be written again.
        public void CloseFailedPage()
        {
            if (_txtWriteResults != null)
                _txtWriteResults.Close();
        }
        #endregion
        #region Public Members
        

        /// <summary>
        /// Builds the search result site summary html.
        /// </summary>
        public void EmitSummaryHtml(ref StringBuilder sbSummaryHtml, List<string> listEmailAlias)
        {
            // The plain-text copy is built alongside the HTML one because the mailto fallback can
            // carry only a text body.
            StringBuilder sbSummaryText = new StringBuilder();

            // With no clicked URLs nothing is appended to the caller's builder and no mail is
            // attempted.
            if (Globals.g_oSTSession.ActiveSession.SearchSummary.GetCountOfClickedUrls() > 0)
            {
                sbSummaryHtml.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\n");
                sbSummaryHtml.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\">\n");
                sbSummaryHtml.Append("<head><title>SearchTogether summary for " + HttpUtility.HtmlEncode(Globals.g_oSTSession.ActiveSession.Name) + "</title></head>\n");
                sbSummaryHtml.Append("<body>\n");
                // Argument {1}, the sender's address, is used twice, once as the mailto target and
                // once as the visible link text; {3} likewise serves as both href and text.
                sbSummaryHtml.AppendFormat("{0} (<a href=\"mailto:{1}\">{1}</a>) has sent you this summary from a SearchTogether session on {2}.  " +
                                        "SearchTogether is a new tool from Fabrikam Labs that allows groups of people to collaborate on Web search. " +
                                        "If you would like to download or learn more about SearchTogether, please visit <a href=\"{3}\">{3}</a>.<br/><br/>",
                                        HttpUtility.HtmlEncode(Globals.g_oSTLogin.STUserInfo.DisplayName), HttpUtility.HtmlAttributeEncode(Globals.g_oSTLogin.STUserInfo.EmailAddress),
                                        HttpUtility.HtmlEncode(Globals.g_oSTSession.ActiveSession.Name), Globals.HelpUrl);
                sbSummaryHtml.Append("Summary:<br/><br/>");
                sbSummaryHtml.Append("<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\" width=\"800\">\n");
                sbSummaryHtml.Append("<tr><td></td></tr>\n");
                sbSummaryHtml.Append("<tr>\n");
                sbSummaryHtml.Append("<td>\n");
                sbSummaryHtml.Append("<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\" width=\"100%\">\n");

                // For each URL this writes a title row spanning four columns, then one four-cell
                // row per comment (indent, commenter as a mailto link, rating label, comment
                // text), then a spacer row.
                for (int i = 0; i < Globals.g_oSTSession.ActiveSession.SearchSummary.GetCountOfClickedUrls(); i++)
                {
                    ClickedUrl curl = Globals.g_oSTSession.ActiveSession.SearchSummary.GetNthClickedUrl(i);

                    sbSummaryHtml.Append("<tr><td colspan=\"4\">");
                    sbSummaryHtml.Append("<a href=\"" + HttpUtility.HtmlAttributeEncode(curl.Url) + "\"><b>" + HttpUtility.HtmlEncode(curl.Title) + "</b></a>");
                    sbSummaryHtml.Append("</td></tr>");

                    if (curl.GetCountOfComments() > 0)
                    {
                        for (int j = 0; j < curl.GetCountOfComments(); j++)
                        {
                            CommentInfo cmt = curl.GetNthComment(j);

                            // The commenter's name and address come from the contact list, looked
                            // up by the user id stored in the comment.
                            IUserInfo contact = Globals.g_Contacts.GetUserInfo(cmt._nUserId);
                            sbSummaryHtml.Append("<tr><td>&nbsp;&nbsp;&nbsp;</td>");
                            sbSummaryHtml.Append("<td align=\"left\"><a href=\"mailto:" + HttpUtility.HtmlAttributeEncode(contact.EmailAddress) + "\">" + HttpUtility.HtmlEncode(contact.DisplayName) + "</a></td>"); ;

                            // Any recommendation type other than thumbs up or thumbs down leaves
                            // the label empty, so the rating cell is blank.
                            String label = "";
                            if (cmt._nRecTypeId == (ushort)RECOMMEND_TYPES.rtTHUMBSUP)
                                label = "Thumbs Up";
                            else if (cmt._nRecTypeId == (ushort)RECOMMEND_TYPES.rtTHUMBSDOWN)
                                label = "Thumbs Down";

                            sbSummaryHtml.Append(String.Format("<td align=\"left\">{0}</td>",label));
                            sbSummaryHtml.Append("<td align=\"left\">" + HttpUtility.HtmlEncode(cmt._comment) + "</td>");
                            sbSummaryHtml.Append("</tr>");
                        }
                    }
                    sbSummaryHtml.Append("<tr><td>&nbsp;</td></tr>");
                }
                

                sbSummaryHtml.Append("</table>\n");
                sbSummaryHtml.Append("</td>\n");
                sbSummaryHtml.Append("</tr>\n");
                sbSummaryHtml.Append("</table>\n");
                
                // add closing tags
                sbSummaryHtml.Append("</body>\n");

                // The text version repeats the HTML content without encoding, since it is not
                // markup.
                sbSummaryText.AppendFormat("{0} ({1}) has sent you this summary from a SearchTogether session on {2}.  " +
                                        "SearchTogether is a new tool from Fabrikam Labs that allows groups of people to collaborate on Web search. " +
                                        "If you would like to download or learn more about SearchTogether, please visit {3}\n\n",
                                        Globals.g_oSTLogin.STUserInfo.DisplayName, Globals.g_oSTLogin.STUserInfo.EmailAddress,
                                        Globals.g_oSTSession.ActiveSession.Name, Globals.HelpUrl);
                sbSummaryText.AppendLine("Summary:");
                sbSummaryText.AppendLine();

                for (int i = 0; i < Globals.g_oSTSession.ActiveSession.SearchSummary.GetCountOfClickedUrls(); i++)
                {
                    ClickedUrl curl = Globals.g_oSTSession.ActiveSession.SearchSummary.GetNthClickedUrl(i);

                    // Each URL becomes a line such as "Title (address)", followed by tab-indented
                    // lines such as "Name (address) : Thumbs Up : text".
                    sbSummaryText.AppendFormat("{0} ({1})\n", curl.Title, curl.Url);

                    if (curl.GetCountOfComments() > 0)
                    {
                        for (int j = 0; j < curl.GetCountOfComments(); j++)
                        {
                            CommentInfo cmt = curl.GetNthComment(j);

                            IUserInfo contact = Globals.g_Contacts.GetUserInfo(cmt._nUserId);
                            sbSummaryText.AppendFormat("\t{0} ({1})", contact.DisplayName, contact.EmailAddress);

                            String label = "";
                            if (cmt._nRecTypeId == (ushort)RECOMMEND_TYPES.rtTHUMBSUP)
                                label = " : Thumbs Up";
                            else if (cmt._nRecTypeId == (ushort)RECOMMEND_TYPES.rtTHUMBSDOWN)
                                label = " : Thumbs Down";

                            sbSummaryText.Append(label);

                            // The comment is appended only when it is non-blank, so a rating-only
                            // entry does not end with a dangling " : ".
                            if(cmt._comment != null && cmt._comment.Trim() != "")
                                sbSummaryText.AppendFormat(" : {0}", cmt._comment);

                            sbSummaryText.AppendLine();
                        }
                    }
                }
                // The outer try covers creating the MAPI session and logging on, and a failure
                // there leads to the mailto fallback. The inner try covers composing and sending,
                // and a failure there only shows an error message with no fallback.
                try
                {
                    DotMAPI.Session mapiSession = new DotMAPI.Session();
                    mapiSession.LogOn();
                    try
                    {
                        DotMAPI.MailItem email = mapiSession.NewMailItem();

                        email.Subject = Globals.g_oSTSession.ActiveSession.Name + " Session search summary";
                        email.HTMLBody = sbSummaryHtml.ToString();
                        DotMAPI.RecipientList recipients = new DotMAPI.RecipientList(mapiSession);

                        // A null alias list means every contact of the active session receives the
                        // mail; otherwise only the given addresses do.
                        if (listEmailAlias == null)
                        {
                            foreach (SessionContact user in Globals.g_oSTSession.ActiveSession.Contacts)
                            {
                                recipients.AddTo(new string[] { user.Contact.EmailAddress });
                            }
                        }
                        else
                        {
                            foreach (String alias in listEmailAlias)
                            {
                                recipients.AddTo(new string[] { alias });
                            }
                        }
                        recipients.ResolveNames(false, null);
                        email.SetRecipients(recipients);
                        email.SaveChanges();
                        email.Send();
                        // The confirmation appears only after Send returns without throwing.
                        MessageBox.Show("Your session summary has been sent.","SearchTogether",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
                        email = null;
                        mapiSession.LogOff();
                        mapiSession = null;
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Error sending session summary. Please check your Microsoft Outlook configuration.", "SearchTogether", MessageBoxButtons.OK,MessageBoxIcon.Error);
                    }
                }
                catch
                {
                    // The fallback addresses every session contact, joining the addresses with ";"
                    // (a trailing one included), uses the same subject, and puts the plain-text
                    // summary in the body.
                    try
                    {
                        StringBuilder sb = new StringBuilder();

                        foreach (SessionContact user in Globals.g_oSTSession.ActiveSession.Contacts)
                        {
                            sb.Append(user.Contact.EmailAddress + ";");
                        }

                        // Globals.CreateMailToCommand turns the recipient string, subject and text
                        // body into the command passed to the opener.
                        string mailtoLink = Globals.CreateMailToCommand(sb.ToString(), Globals.g_oSTSession.ActiveSession.Name + " Session search summary", sbSummaryText.ToString());

                        System.Diagnostics.Process p = new System.Diagnostics.Process();
                        // Mono does not shell-execute a URL: the desktop's opener is started with it.
                        p.StartInfo.FileName = "xdg-open";
                        p.StartInfo.Arguments = mailtoLink;
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.RedirectStandardOutput = false;
                        p.Start();
                        // Dispose only releases the Process object; the opener it started is not
                        // waited for.
                        p.Dispose();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Error sending email notification to new users.", "SearchTogether", MessageBoxButtons.OK,MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Writes this user's share of a split search into fileName. Passing false to StreamWriter
        /// replaces any existing file. The heading names the current engine and the logged-in user.
        /// </summary>
        public void DoSplitSearch(String fileName, String title, String query, int nQueryId, int nSSId)
        {
            _txtWriteResults = new StreamWriter(fileName, false);
            
            CreateHeader(title, query, Globals.SearchEngine.Name, Globals.g_oSTLogin.STUserInfo.DisplayName);

            SearchUtils.SearchResultList list = new SearchUtils.SearchResultList();

            // The searcher for the current engine receives 50 and the query, and fills the list
            // passed by ref.
            Globals.g_htSearchers[(int)Globals.SearchEngine.EngineId].DoWebSearch(50, query, ref list);

            // can change this to all if you want all the links            
            List<SessionContact> onlineContacts = new List<SessionContact>(Globals.g_oSTSession.ActiveSession.Contacts.OnlineContacts);

            // With no member online the user alone takes every result.
            for (int i = 0; i < list.Count; i += Math.Max(1, onlineContacts.Count))
            {
                // Results are taken at a stride equal to the online count, starting at index 0.
                // For example, with 3 members online and 10 results, indexes 0, 3, 6 and 9 are
                // written.
                SearchUtils.SearchResult sr = list[i];

                CreateSearchResultLink(sr.Url, sr.Title, sr.Description);
                // Flushing after each row puts the rows on disk as they are produced instead of
                // holding them until Close.
                _txtWriteResults.Flush();
            }

            // cleanup, close the connections and wrap up            
            CreateFooter();
            _txtWriteResults.Flush();
            _txtWriteResults.Close();
            // Nulling the writer makes later Create calls and CloseFailedPage do nothing for this
            // finished page.
            _txtWriteResults = null;            
        }

        /// <summary>
        /// Rebuilds the page for a query described by sqi. The heading shows the query's own engine
        /// and the display name of the query's owner, not the local user.
        /// </summary>
        public void DoSearch(String fileName, String title, STClient.SearchQueryInfo sqi, STClient.IUserInfo contact)
        {
            _txtWriteResults = new StreamWriter(fileName, false);

            CreateHeader(title, sqi.SearchQuery, Globals.GetSearchEngine(sqi.SearchEngineId).Name, Globals.g_Contacts.GetUserInfo(sqi.OwnerId).DisplayName);

            SearchUtils.SearchResultList list = new SearchUtils.SearchResultList();

            // use the query, query id, map, session id, searchengine id, searchtypeid         
            if (sqi.SearchTypeId == (ushort)STSearchType.eSplitSearch)
            {
                // Only split searches fetch results; for any other search type the file gets just
                // the header and footer.
                Globals.g_htSearchers[sqi.SearchEngineId].DoWebSearch(50, sqi.SearchQuery, ref list);

                // Starts at the query's SearchRank and steps by SkipCount. For example, rank 2 and
                // skip 3 over 10 results write indexes 2, 5 and 8.
                for (int i = sqi.SearchRank; i < list.Count; i += sqi.SkipCount)
                {
                    SearchUtils.SearchResult sr = list[i];

                    CreateSearchResultLink(sr.Url, sr.Title, sr.Description);
                    _txtWriteResults.Flush();
                }
            }

            // cleanup, close the connections and wrap up            
            CreateFooter();
            _txtWriteResults.Flush();
            _txtWriteResults.Close();
            _txtWriteResults = null;            
        }
        #endregion
	}
}
