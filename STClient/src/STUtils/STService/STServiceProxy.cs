/*
 * Wraps the SOAP 1.1 calls of the collaborative search service for the client: each public method
 * packs its arguments into an object array in declared order, hands it to Invoke with the
 * operation name, and unpacks the answer array, where index 0 holds the return value and the
 * following indexes hold the out and ref parameters in declared order. The public
 * WlidSecurityHeaderValue field is shared state: every call marked with SoapHeader sends it, so it
 * must be set before the first call. The ...Async forms reuse the synchronous operation names and
 * route every completion to one callback that does nothing. UpdateInformation, CUrlFlags and the
 * completed-event argument classes are the XML and event types that go with the proxy.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace STUtils.STService
{
    /// <remarks>
    /// Proxy of the collaborative search web service (SOAP 1.1, document/literal, wrapped). Every
    /// call carries the sign-in header. The ...Async forms start the call and ignore its answer.
    /// </remarks>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="STServiceSoap", Namespace=STService.Namespace)]
    [System.Web.Services.Protocols.SoapDocumentServiceAttribute(Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
    public partial class STService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Used by the binding attribute, by the XML type attributes below and, joined to each
        /// operation name, as every SOAP action and request and response namespace, so changing it
        /// changes every message this proxy sends and expects back.
        /// </summary>
        public const string Namespace = "http://tempuri.org/";
        
        /// <summary>
        /// Must stay public and keep this exact name, because each SoapHeader attribute below names
        /// it by string; renaming the field without the strings leaves the calls without their
        /// sign-in header.
        /// </summary>
        public Microsoft.WindowsLive.Id.WlidSecurityHeader WlidSecurityHeaderValue;
        
        /// <summary>
        /// Callback shared by every fire-and-forget call; it ignores its argument, so results and
        /// failures of those calls never reach the caller.
        /// </summary>
        private SendOrPostCallback ignoreCompleted;
        
        public STService() {
            // Built once per proxy so each async call reuses the same delegate.
            this.ignoreCompleted = new SendOrPostCallback(delegate(object arg) { });
        }
        
        /// <summary>
        /// Lets the ...Async methods pass their arguments as a params list; the array must keep the
        /// order of the synchronous method's parameters, because the serializer maps the values to
        /// the request elements by position.
        /// </summary>
        private void InvokeAsync(string methodName, params object[] parameters) {
            // A fresh user-state object on each call keeps every pending operation distinct, so
            // several async calls on one proxy can be outstanding at once without reusing a state
            // object.
            base.InvokeAsync(methodName, parameters, this.ignoreCompleted, new object());
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_CheckVersion", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public UpdateInformation ST_CheckVersion(string clientVersion) {
            // The response has one element, which the XML serializer turns into an
            // UpdateInformation.
            object[] results = this.Invoke("ST_CheckVersion", new object[] {clientVersion});
            return ((UpdateInformation)(results[0]));
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetSearchEngineNames", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public DataSet ST_GetSearchEngineNames() {
            // An empty array, because the operation takes no parameters.
            object[] results = this.Invoke("ST_GetSearchEngineNames", new object[0]);
            return ((DataSet)(results[0]));
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetUserId", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public bool ST_GetUserId(string emailAddress, out int userId) {
            // Only the address goes out; the user id comes back as an out value in the second
            // answer slot.
            object[] results = this.Invoke("ST_GetUserId", new object[] {emailAddress});
            // Assigned from results[1] before the flag is read, so userId is set even when the
            // call answers false.
            userId = ((int)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetUser", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public bool ST_GetUser(string emailAddress, out int userId, out string nickName, out bool enableClient, [XmlElement(DataType="base64Binary")] out byte[] image, out ushort searchEngineId, out bool allowContact) {
            // The six out values follow the return flag in the answer array, at indexes 1 to 6, in
            // the order of the parameters.
            object[] results = this.Invoke("ST_GetUser", new object[] {emailAddress});
            userId = ((int)(results[1]));
            nickName = ((string)(results[2]));
            enableClient = ((bool)(results[3]));
            // The picture travels as base64 text and is decoded back into bytes by the serializer.
            image = ((byte[])(results[4]));
            searchEngineId = ((ushort)(results[5]));
            allowContact = ((bool)(results[6]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_AddUser", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public int ST_AddUser(string emailAddress, string nickName, bool enableClient, [XmlElement(DataType="base64Binary")] byte[] image, ushort searchEngineId, bool allowContact) {
            // The order of this array must match the parameter list exactly; swapping two values
            // of the same type, such as the two booleans, would send each under the other's
            // element name.
            object[] results = this.Invoke("ST_AddUser", new object[] {emailAddress, nickName, enableClient, image, searchEngineId, allowContact});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_UpdateUser", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public bool ST_UpdateUser(int userId, string emailAddress, string nickName, bool enableClient, [XmlElement(DataType="base64Binary")] byte[] image, ushort searchEngineId, bool allowContact) {
            // userId leads the array, as it leads the parameter list, and the address and profile
            // fields follow in the same order as in ST_AddUser.
            object[] results = this.Invoke("ST_UpdateUser", new object[] {userId, emailAddress, nickName, enableClient, image, searchEngineId, allowContact});
            return ((bool)(results[0]));
        }
        
        /// <remarks>Rows: session name, session id, whether the user owns it (may add users).</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetUserSearchSessionsEx", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public DataSet ST_GetUserSearchSessionsEx(int userId, int maxSessionId, out int newMaxSessionId) {
            // Only userId and maxSessionId are sent; the newer maximum comes back in the second
            // answer slot.
            object[] results = this.Invoke("ST_GetUserSearchSessionsEx", new object[] {userId, maxSessionId});
            // The out value is read from results[1], while the DataSet of rows is the return value
            // at results[0].
            newMaxSessionId = ((int)(results[1]));
            return ((DataSet)(results[0]));
        }
        
        /// <remarks>Creates a session owned by the user, who becomes its first member; answers its id.</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_AddSession", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public int ST_AddSession(string sessionName, int ownerId) {
            // The answer's single slot is the id of the new session.
            object[] results = this.Invoke("ST_AddSession", new object[] {sessionName, ownerId});
            return ((int)(results[0]));
        }
        
        /// <remarks>Answers the member's user id, creating one for an address without an account.</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_AddUserToSession", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public int ST_AddUserToSession(int sessionId, string emailAddress) {
            // The answer's single slot is the member's user id.
            object[] results = this.Invoke("ST_AddUserToSession", new object[] {sessionId, emailAddress});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_DeleteSession", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public bool ST_DeleteSession(int sessionId, int userId) {
            // The answer's single slot is the success flag of the delete.
            object[] results = this.Invoke("ST_DeleteSession", new object[] {sessionId, userId});
            return ((bool)(results[0]));
        }
        
        /// <remarks>Rows: user id, e-mail address, last update (DateTime), logged-in flag.</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetUserSearchSessionMap", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public DataSet ST_GetUserSearchSessionMap(int userId, int sessionId) {
            // Both ids are sent in the order userId, then sessionId, the reverse of
            // ST_GetSessionsUsersUpdate just below.
            object[] results = this.Invoke("ST_GetUserSearchSessionMap", new object[] {userId, sessionId});
            return ((DataSet)(results[0]));
        }
        
        /// <remarks>Rows: user id, e-mail address, logged-in flag, nickname, picture (byte[]).</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetSessionsUsersUpdate", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public DataSet ST_GetSessionsUsersUpdate(int sessionId, int userId) {
            // Here sessionId comes first, then userId; the two map methods are easy to call with
            // swapped arguments since both take two ints.
            object[] results = this.Invoke("ST_GetSessionsUsersUpdate", new object[] {sessionId, userId});
            return ((DataSet)(results[0]));
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_UpdateLoginStatus", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public void ST_UpdateLoginStatus(int sessionId, int userId, bool isLoggedIn) {
            // The operation answers nothing, so the answer array is not read.
            this.Invoke("ST_UpdateLoginStatus", new object[] {sessionId, userId, isLoggedIn});
        }
        
        /// <remarks/>
        public void ST_UpdateLoginStatusAsync(int sessionId, int userId, bool isLoggedIn) {
            // Same operation name as the synchronous form; the caller gets no signal when the
            // update finishes or fails.
            this.InvokeAsync("ST_UpdateLoginStatus", sessionId, userId, isLoggedIn);
        }
        
        /// <remarks>A null grantee grants (or takes back) the permission for every member.</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_SetPermission", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public void ST_SetPermission(int sessionId, int granterId, [XmlElement(IsNullable=true)] int? granteeId, byte permissionType, bool allowed) {
            // With IsNullable set, a null granteeId is sent as an element marked nil rather than
            // being left out, so the service can tell "every member" from a missing value.
            this.Invoke("ST_SetPermission", new object[] {sessionId, granterId, granteeId, permissionType, allowed});
        }
        
        /// <remarks/>
        public void ST_SetPermissionAsync(int sessionId, int granterId, int? granteeId, byte permissionType, bool allowed) {
            // granteeId is passed on unchanged, null included.
            this.InvokeAsync("ST_SetPermission", sessionId, granterId, granteeId, permissionType, allowed);
        }
        
        /// <remarks>
        /// The session's permissions that the user grants or is granted. Rows: granter id, grantee
        /// id (DBNull for every member), permission type, allowed flag.
        /// </remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetPermissions", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public DataSet ST_GetPermissions(int sessionId, int userId) {
            // One call serves both directions of permissions; the loaders in Permissions filter
            // the same rows by granter and grantee.
            object[] results = this.Invoke("ST_GetPermissions", new object[] {sessionId, userId});
            return ((DataSet)(results[0]));
        }
        
        /// <remarks>The member's current page, if the member lets the user peek.</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_PeekUrl", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public string ST_PeekUrl(int sessionId, int contactId, int userId, out bool hasPermission) {
            // Three ids are sent; the permission flag comes back in the second answer slot and the
            // page address in the first.
            object[] results = this.Invoke("ST_PeekUrl", new object[] {sessionId, contactId, userId});
            // Read from results[1] before the string is returned, so hasPermission is set whatever
            // the address holds.
            hasPermission = ((bool)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_AddHistoryItem", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public void ST_AddHistoryItem(int sessionId, int userId, string url) {
            // The operation answers nothing, so the answer array is not read.
            this.Invoke("ST_AddHistoryItem", new object[] {sessionId, userId, url});
        }
        
        /// <remarks/>
        public void ST_AddHistoryItemAsync(int sessionId, int userId, string url) {
            // Same operation as the synchronous form, with its answer dropped.
            this.InvokeAsync("ST_AddHistoryItem", sessionId, userId, url);
        }
        
        /// <remarks>Answers the query id.</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_AddSearchQuery", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public int ST_AddSearchQuery(byte searchTypeId, ushort searchEngineId, int sessionId, int userId, string query) {
            // The answer's single slot is the new query id.
            object[] results = this.Invoke("ST_AddSearchQuery", new object[] {searchTypeId, searchEngineId, sessionId, userId, query});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ST_AddSearchQueryAsync(byte searchTypeId, ushort searchEngineId, int sessionId, int userId, string query) {
            // This form drops the query id, so it only suits callers that never need it.
            this.InvokeAsync("ST_AddSearchQuery", searchTypeId, searchEngineId, sessionId, userId, query);
        }
        
        /// <remarks>Splits the query among the given members; answers the sender's query id and the split search id.</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_AddSSearchQuery", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public bool ST_AddSSearchQuery(byte searchTypeId, ushort searchEngineId, int sessionId, int userId, int[] memberIds, string query, ref int queryId, ref int splitSearchId) {
            // Both ref values are sent with their current values and then overwritten from the
            // answer: results[1] becomes queryId and results[2] becomes splitSearchId.
            object[] results = this.Invoke("ST_AddSSearchQuery", new object[] {searchTypeId, searchEngineId, sessionId, userId, memberIds, query, queryId, splitSearchId});
            queryId = ((int)(results[1]));
            splitSearchId = ((int)(results[2]));
            // The flag at results[0] is returned after the ref values are written, so they are
            // overwritten even when it is false.
            return ((bool)(results[0]));
        }
        
        /// <remarks>One query per chosen member, each with the member's engine; answers the search id.</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_AddMESearchQuery", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public int ST_AddMESearchQuery(ushort searchTypeId, ushort searchEngineId, int sessionId, int userId, SearchUtils.MEContactSearchEngInfo[] memberEngines, string query) {
            // Each MEContactSearchEngInfo is serialized through its public fields, so renaming
            // _contactId or _searchEngineId changes the element names sent to the service.
            object[] results = this.Invoke("ST_AddMESearchQuery", new object[] {searchTypeId, searchEngineId, sessionId, userId, memberEngines, query});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ST_AddMESearchQueryAsync(ushort searchTypeId, ushort searchEngineId, int sessionId, int userId, SearchUtils.MEContactSearchEngInfo[] memberEngines, string query) {
            // Same operation as the synchronous form, with the search id dropped.
            this.InvokeAsync("ST_AddMESearchQuery", searchTypeId, searchEngineId, sessionId, userId, memberEngines, query);
        }
        
        /// <remarks>
        /// The member's queries in the session above maxQueryId, oldest first; maxQueryId comes back
        /// as the highest. Rows: query id, split or multi-engine search id, search type, engine id,
        /// query, (unused), rank, owner id, skip count.
        /// </remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetUserQueriesForSessionEx", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public DataSet ST_GetUserQueriesForSessionEx(int userId, int sessionId, ref int maxQueryId) {
            // maxQueryId goes out with its current value and is replaced from results[1]: passing
            // 40 when queries 41 to 45 exist returns those five rows and leaves maxQueryId at 45,
            // so the next call returns only newer queries.
            object[] results = this.Invoke("ST_GetUserQueriesForSessionEx", new object[] {userId, sessionId, maxQueryId});
            maxQueryId = ((int)(results[1]));
            return ((DataSet)(results[0]));
        }
        
        /// <remarks>
        /// The session's split searches that include the user, above maxId. Rows: query id (the
        /// user's own query of the split), split search id, sender id, query, engine id, the user's rank.
        /// </remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetSplitSearchDataForSession", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public DataSet ST_GetSplitSearchDataForSession(int sessionId, int userId, int maxId, out int newMaxId) {
            // maxId is sent and newMaxId comes back separately in results[1]; storing it and
            // passing it as maxId next time fetches only newer split searches.
            object[] results = this.Invoke("ST_GetSplitSearchDataForSession", new object[] {sessionId, userId, maxId});
            newMaxId = ((int)(results[1]));
            return ((DataSet)(results[0]));
        }
        
        /// <remarks>
        /// The session's multi-engine searches that include the user, above maxId. Rows: query id
        /// (the user's own query), multi-engine search id, sender id, query, the user's engine id.
        /// </remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetMESearchDataForSession", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public DataSet ST_GetMESearchDataForSession(int sessionId, int userId, int maxId, out int newMaxId) {
            // Works like the split-search fetch, with the newer maximum in results[1] and the rows
            // in results[0].
            object[] results = this.Invoke("ST_GetMESearchDataForSession", new object[] {sessionId, userId, maxId});
            newMaxId = ((int)(results[1]));
            return ((DataSet)(results[0]));
        }
        
        /// <remarks>Stores a rating or comment of a page; answers its clicked-url id.</remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_AddClickedUrl", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public int ST_AddClickedUrl(int userId, int sessionId, byte flags, short recTypeId, string url, string title, string keywords, string comment, [XmlElement(DataType="base64Binary")] byte[] urlHash, [XmlElement(DataType="base64Binary")] byte[] titleHash) {
            // Both hashes travel as base64 text; the ten values must keep the order of the
            // parameters.
            object[] results = this.Invoke("ST_AddClickedUrl", new object[] {userId, sessionId, flags, recTypeId, url, title, keywords, comment, urlHash, titleHash});
            return ((int)(results[0]));
        }
        
        /// <remarks>
        /// Rows above maxId, grouped by page: clicked-url id, user id, url id, recommendation type,
        /// url, title, keywords, comment.
        /// </remarks>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_GetClickedUrlsForSession", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public DataSet ST_GetClickedUrlsForSession(int sessionId, int maxId, out int newMaxId) {
            // maxId is sent and newMaxId comes back in results[1]; feeding it back as maxId
            // returns only rows added since.
            object[] results = this.Invoke("ST_GetClickedUrlsForSession", new object[] {sessionId, maxId});
            newMaxId = ((int)(results[1]));
            return ((DataSet)(results[0]));
        }
        
        /// <remarks/>
        [SoapHeader("WlidSecurityHeaderValue")]
        [SoapDocumentMethod(Namespace + "ST_AddLogItem", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
        public void ST_AddLogItem(LogItemType logItemType, int userId, [XmlElement(IsNullable=true)] int? contactId, [XmlElement(IsNullable=true)] int? sessionId, [XmlElement(IsNullable=true)] int? itemId) {
            // Each of the three nullable ids is sent as a nil element when null, so one operation
            // serves log items with or without a contact, session or item.
            this.Invoke("ST_AddLogItem", new object[] {logItemType, userId, contactId, sessionId, itemId});
        }
        
        /// <remarks/>
        public void ST_AddLogItemAsync(LogItemType logItemType, int userId, int? contactId, int? sessionId, int? itemId) {
            // Passes the nullable ids on unchanged, and no log failure reaches the caller.
            this.InvokeAsync("ST_AddLogItem", logItemType, userId, contactId, sessionId, itemId);
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=STService.Namespace)]
    public partial class UpdateInformation {
        
        /// <summary>
        /// Backing store for LatestVersion; the serializer fills it through the property setter.
        /// </summary>
        private string latestVersionField;
        
        /// <summary>
        /// Backing store for DownloadUrl, filled the same way.
        /// </summary>
        private string downloadUrlField;
        
        /// <remarks/>
        public string LatestVersion {
            // The serializer reads and writes only public read/write properties, so both accessors
            // are needed for the value to arrive from the response.
            get {
                return this.latestVersionField;
            }
            // Called by the serializer when it reads the LatestVersion element.
            set {
                this.latestVersionField = value;
            }
        }
        
        /// <remarks/>
        public string DownloadUrl {
            // Same pattern as LatestVersion; the element is named after the property.
            get {
                return this.downloadUrlField;
            }
            // Called by the serializer when it reads the DownloadUrl element.
            set {
                this.downloadUrlField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=STService.Namespace)]
    public enum CUrlFlags {
        
        /// <remarks/>
        SentUsingAnnotator = 1,
    }
    
    /// <remarks/>
    public partial class ST_AddUserCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Only forwards the error, cancellation flag and user state to AsyncCompletedEventArgs; it
        /// carries no result, and being internal, only this assembly can create one.
        /// </summary>
        internal ST_AddUserCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public partial class ST_AddSessionCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Forwards the three values to the base class and adds no result.
        /// </summary>
        internal ST_AddSessionCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public partial class ST_AddUserToSessionCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Forwards the three values to the base class and adds no result.
        /// </summary>
        internal ST_AddUserToSessionCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public partial class ST_AddSearchQueryCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Forwards the three values to the base class and adds no result.
        /// </summary>
        internal ST_AddSearchQueryCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public partial class ST_AddSSearchQueryCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Forwards the three values to the base class and adds no result.
        /// </summary>
        internal ST_AddSSearchQueryCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public partial class ST_AddMESearchQueryCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Forwards the three values to the base class and adds no result.
        /// </summary>
        internal ST_AddMESearchQueryCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public partial class ST_AddClickedUrlCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Forwards the three values to the base class and adds no result.
        /// </summary>
        internal ST_AddClickedUrlCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks>No method of the proxy answers with these; the delegates of STService.cs name them.</remarks>
    public partial class ST_AddSplitSearchQueryCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Forwards the three values to the base class and adds no result.
        /// </summary>
        internal ST_AddSplitSearchQueryCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public partial class ST_AddRecommendedUrlCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Forwards the three values to the base class and adds no result.
        /// </summary>
        internal ST_AddRecommendedUrlCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public partial class ST_AddInstantMessageCompletedEventArgs : AsyncCompletedEventArgs {
        
        /// <summary>
        /// Forwards the three values to the base class and adds no result.
        /// </summary>
        internal ST_AddInstantMessageCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
}
