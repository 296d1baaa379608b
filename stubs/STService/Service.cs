// Stands in for the collaborative search web service: its methods, as the client proxy calls them,
// on data held in memory. Each answered DataSet has its columns in the order the client reads them.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace STServiceStandIn
{
    // The proxy's types, with the names they have on the wire.
    public enum LogItemType
    {
        Peek, StartFollow, StopFollow, SendSummaryToUser, LoggedIn, LoggedOut, SessionChanged,
        QueryItemClicked, SummaryItemClicked, RecommendItemClicked,
    }

    public class UpdateInformation
    {
        public string LatestVersion;
        public string DownloadUrl;
    }

    public struct MEContactSearchEngInfo
    {
        public int _contactId;
        public ushort _searchEngineId;
    }

    public class Service
    {
        const byte GetUrl = 1;

        readonly string _latestVersion;
        public string DownloadUrl;

        // Sessions and memberships take their ids from one counter, so the membership that makes
        // the owner a member has the session's id, and a later membership has a higher id than
        // every session before it: the client reads its sessions incrementally by membership id.
        int _lastSessionOrMemberId;

        readonly DataTable _users = Table("Id", typeof(int), "Email", typeof(string), "NickName", typeof(string),
            "EnableClient", typeof(bool), "Image", typeof(byte[]), "SearchEngineId", typeof(ushort),
            "AllowContact", typeof(bool), "HasAccount", typeof(bool));
        readonly DataTable _sessions = Table("Id", typeof(int), "Name", typeof(string), "OwnerId", typeof(int));
        readonly DataTable _members = Table("Id", typeof(int), "SessionId", typeof(int), "UserId", typeof(int),
            "LoggedIn", typeof(bool), "LastUpdate", typeof(DateTime));
        // Kind: 'Q' a query, 'S' a member's share of a split search, 'M' a member's engine of a
        // multi-engine search. SearchId is the sender's (first) row of a split or multi-engine search.
        readonly DataTable _queries = Table("Id", typeof(int), "SearchId", typeof(int), "SessionId", typeof(int),
            "UserId", typeof(int), "OwnerId", typeof(int), "Kind", typeof(char), "SearchTypeId", typeof(ushort),
            "SearchEngineId", typeof(ushort), "Query", typeof(string), "Rank", typeof(int), "SkipCount", typeof(int));
        readonly DataTable _urls = Table("Id", typeof(int), "Url", typeof(string));
        readonly DataTable _clickedUrls = Table("Id", typeof(int), "SessionId", typeof(int), "UserId", typeof(int),
            "UrlId", typeof(int), "RecTypeId", typeof(short), "Url", typeof(string), "Title", typeof(string),
            "Keywords", typeof(string), "Comment", typeof(string), "Flags", typeof(byte), "UrlHash", typeof(byte[]),
            "TitleHash", typeof(byte[]));
        readonly DataTable _history = Table("Id", typeof(int), "SessionId", typeof(int), "UserId", typeof(int),
            "Url", typeof(string), "Time", typeof(DateTime));
        readonly DataTable _permissions = Table("SessionId", typeof(int), "GranterId", typeof(int),
            "GranteeId", typeof(int), "PermissionType", typeof(byte), "Allowed", typeof(bool));
        readonly DataTable _engines = Table("Id", typeof(ushort), "Name", typeof(string), "Url", typeof(string));

        public Service(string latestVersion)
        {
            _latestVersion = latestVersion ?? AssemblyName.GetAssemblyName(Path.Combine(
                Path.GetDirectoryName(typeof(Service).Assembly.Location), "STClient.dll")).Version.ToString();
            foreach (DataTable table in new[] { _users, _queries, _urls, _clickedUrls, _history }) {
                table.Columns["Id"].AutoIncrement = true;
                table.Columns["Id"].AutoIncrementSeed = 1;
            }
            // The client appends the query to the engine's URL.
            _engines.Rows.Add((ushort)1, "LIVE", "http://search.live.com/results.aspx?q=");
            _engines.Rows.Add((ushort)2, "GOOGLE", "http://www.google.com/search?q=");
            _engines.Rows.Add((ushort)3, "YAHOO", "http://search.yahoo.com/search?p=");
            _engines.Rows.Add((ushort)4, "WIKIPEDIA", "http://en.wikipedia.org/wiki/Special:Search?search=");
        }

        static DataTable Table(params object[] columns)
        {
            DataTable table = new DataTable("Table");
            for (int i = 0; i < columns.Length; i += 2)
                table.Columns.Add((string)columns[i], (Type)columns[i + 1]);
            return table;
        }

        static IEnumerable<DataRow> Rows(DataTable table, Func<DataRow, bool> where)
        {
            return table.Rows.Cast<DataRow>().Where(where).ToList();
        }

        /// <summary>A DataSet of one table with the given columns (name, type) and rows.</summary>
        static DataSet Answer(object[] columns, IEnumerable<object[]> rows)
        {
            DataTable table = Table(columns);
            foreach (object[] row in rows)
                table.Rows.Add(row);
            DataSet answer = new DataSet();
            answer.Tables.Add(table);
            return answer;
        }

        DataRow User(string emailAddress)
        {
            return Rows(_users, u => string.Equals((string)u["Email"], emailAddress, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        DataRow User(int userId)
        {
            return Rows(_users, u => (int)u["Id"] == userId).FirstOrDefault();
        }

        DataRow Member(int sessionId, int userId)
        {
            return Rows(_members, m => (int)m["SessionId"] == sessionId && (int)m["UserId"] == userId).FirstOrDefault();
        }

        void AddMember(int sessionId, int userId, bool loggedIn)
        {
            _members.Rows.Add(++_lastSessionOrMemberId, sessionId, userId, loggedIn, DateTime.Now);
        }

        static void SetUser(DataRow user, string emailAddress, string nickName, bool enableClient, byte[] image, ushort searchEngineId, bool allowContact)
        {
            user["Email"] = emailAddress;
            user["NickName"] = nickName;
            user["EnableClient"] = enableClient;
            // The client reads the picture's length: no picture is an empty one.
            user["Image"] = image ?? new byte[0];
            user["SearchEngineId"] = searchEngineId;
            user["AllowContact"] = allowContact;
            user["HasAccount"] = true;
        }

        public UpdateInformation ST_CheckVersion(string clientVersion)
        {
            return new UpdateInformation { LatestVersion = _latestVersion, DownloadUrl = DownloadUrl };
        }

        public DataSet ST_GetSearchEngineNames()
        {
            return Answer(new object[] { "Id", typeof(ushort), "Name", typeof(string), "Url", typeof(string) },
                Rows(_engines, e => true).Select(e => e.ItemArray));
        }

        public bool ST_GetUserId(string emailAddress, out int userId)
        {
            DataRow user = User(emailAddress);
            userId = user != null && (bool)user["HasAccount"] ? (int)user["Id"] : 0;
            return userId != 0;
        }

        public bool ST_GetUser(string emailAddress, out int userId, out string nickName, out bool enableClient, [XmlElement(DataType = "base64Binary")] out byte[] image, out ushort searchEngineId, out bool allowContact)
        {
            DataRow user = User(emailAddress);
            bool found = user != null && (bool)user["HasAccount"];
            userId = found ? (int)user["Id"] : 0;
            nickName = found ? (string)user["NickName"] : null;
            enableClient = found && (bool)user["EnableClient"];
            image = found ? (byte[])user["Image"] : new byte[0];
            searchEngineId = found ? (ushort)user["SearchEngineId"] : (ushort)0;
            allowContact = found && (bool)user["AllowContact"];
            return found;
        }

        /// <summary>An address already added to a session keeps the id it was given there.</summary>
        public int ST_AddUser(string emailAddress, string nickName, bool enableClient, [XmlElement(DataType = "base64Binary")] byte[] image, ushort searchEngineId, bool allowContact)
        {
            DataRow user = User(emailAddress) ?? _users.Rows.Add(null, emailAddress, null, false, new byte[0], (ushort)0, false, false);
            SetUser(user, emailAddress, nickName, enableClient, image, searchEngineId, allowContact);
            return (int)user["Id"];
        }

        public bool ST_UpdateUser(int userId, string emailAddress, string nickName, bool enableClient, [XmlElement(DataType = "base64Binary")] byte[] image, ushort searchEngineId, bool allowContact)
        {
            DataRow user = User(userId);
            if (user == null)
                return false;
            SetUser(user, emailAddress, nickName, enableClient, image, searchEngineId, allowContact);
            return true;
        }

        /// <summary>The user's sessions joined after the membership maxSessionId.</summary>
        public DataSet ST_GetUserSearchSessionsEx(int userId, int maxSessionId, out int newMaxSessionId)
        {
            List<DataRow> members = Rows(_members, m => (int)m["UserId"] == userId && (int)m["Id"] > maxSessionId).ToList();
            newMaxSessionId = members.Select(m => (int)m["Id"]).DefaultIfEmpty(maxSessionId).Max();
            return Answer(new object[] { "Name", typeof(string), "Id", typeof(int), "IsOwner", typeof(bool) },
                from m in members
                join s in _sessions.Rows.Cast<DataRow>() on (int)m["SessionId"] equals (int)s["Id"]
                select new object[] { s["Name"], s["Id"], (int)s["OwnerId"] == userId });
        }

        public int ST_AddSession(string sessionName, int ownerId)
        {
            int sessionId = _lastSessionOrMemberId + 1;
            _sessions.Rows.Add(sessionId, sessionName, ownerId);
            AddMember(sessionId, ownerId, true);
            return sessionId;
        }

        public int ST_AddUserToSession(int sessionId, string emailAddress)
        {
            DataRow user = User(emailAddress) ?? _users.Rows.Add(null, emailAddress, emailAddress, true, new byte[0], (ushort)1, false, false);
            int userId = (int)user["Id"];
            if (Member(sessionId, userId) == null)
                AddMember(sessionId, userId, false);
            return userId;
        }

        public bool ST_DeleteSession(int sessionId, int userId)
        {
            DataRow session = Rows(_sessions, s => (int)s["Id"] == sessionId && (int)s["OwnerId"] == userId).FirstOrDefault();
            if (session == null)
                return false;
            foreach (DataRow member in Rows(_members, m => (int)m["SessionId"] == sessionId))
                _members.Rows.Remove(member);
            _sessions.Rows.Remove(session);
            return true;
        }

        public DataSet ST_GetUserSearchSessionMap(int userId, int sessionId)
        {
            return Answer(new object[] { "UserId", typeof(int), "Email", typeof(string), "LastUpdate", typeof(DateTime), "LoggedIn", typeof(bool) },
                from m in Rows(_members, m => (int)m["SessionId"] == sessionId)
                let u = User((int)m["UserId"])
                select new object[] { u["Id"], u["Email"], m["LastUpdate"], m["LoggedIn"] });
        }

        public DataSet ST_GetSessionsUsersUpdate(int sessionId, int userId)
        {
            return Answer(new object[] { "UserId", typeof(int), "Email", typeof(string), "LoggedIn", typeof(bool), "NickName", typeof(string), "Image", typeof(byte[]) },
                from m in Rows(_members, m => (int)m["SessionId"] == sessionId)
                let u = User((int)m["UserId"])
                select new object[] { u["Id"], u["Email"], m["LoggedIn"], u["NickName"], u["Image"] });
        }

        public void ST_UpdateLoginStatus(int sessionId, int userId, bool isLoggedIn)
        {
            DataRow member = Member(sessionId, userId);
            if (member != null) {
                member["LoggedIn"] = isLoggedIn;
                member["LastUpdate"] = DateTime.Now;
            }
        }

        public void ST_SetPermission(int sessionId, int granterId, [XmlElement(IsNullable = true)] int? granteeId, byte permissionType, bool allowed)
        {
            DataRow permission = Rows(_permissions, p => (int)p["SessionId"] == sessionId && (int)p["GranterId"] == granterId
                && Equals(p["GranteeId"], (object)granteeId ?? DBNull.Value) && (byte)p["PermissionType"] == permissionType).FirstOrDefault()
                ?? _permissions.Rows.Add(sessionId, granterId, (object)granteeId ?? DBNull.Value, permissionType, allowed);
            permission["Allowed"] = allowed;
        }

        public DataSet ST_GetPermissions(int sessionId, int userId)
        {
            return Answer(new object[] { "GranterId", typeof(int), "GranteeId", typeof(int), "PermissionType", typeof(byte), "Allowed", typeof(bool) },
                Rows(_permissions, p => (int)p["SessionId"] == sessionId
                    && ((int)p["GranterId"] == userId || p["GranteeId"] is DBNull || (int)p["GranteeId"] == userId))
                .Select(p => new[] { p["GranterId"], p["GranteeId"], p["PermissionType"], p["Allowed"] }));
        }

        /// <summary>The page the member's browser last completed, if the member lets the user see it.</summary>
        public string ST_PeekUrl(int sessionId, int contactId, int userId, out bool hasPermission)
        {
            hasPermission = Rows(_permissions, p => (int)p["SessionId"] == sessionId && (int)p["GranterId"] == contactId
                && (p["GranteeId"] is DBNull || (int)p["GranteeId"] == userId) && (byte)p["PermissionType"] == GetUrl && (bool)p["Allowed"]).Any();
            if (!hasPermission)
                return null;
            return Rows(_history, h => (int)h["UserId"] == contactId).Select(h => (string)h["Url"]).LastOrDefault();
        }

        public void ST_AddHistoryItem(int sessionId, int userId, string url)
        {
            _history.Rows.Add(null, sessionId, userId, url, DateTime.Now);
        }

        DataRow AddQuery(int searchId, int sessionId, int userId, int ownerId, char kind, ushort searchTypeId, ushort searchEngineId, string query, int rank, int skipCount)
        {
            DataRow row = _queries.Rows.Add(null, searchId, sessionId, userId, ownerId, kind, searchTypeId, searchEngineId, query, rank, skipCount);
            if (searchId == 0)
                row["SearchId"] = row["Id"];
            return row;
        }

        public int ST_AddSearchQuery(byte searchTypeId, ushort searchEngineId, int sessionId, int userId, string query)
        {
            return (int)AddQuery(0, sessionId, userId, userId, 'Q', searchTypeId, searchEngineId, query, 0, 1)["Id"];
        }

        /// <summary>
        /// One row per member, the sender first: the member's rank is the first result of their
        /// share, the skip count the number of shares.
        /// </summary>
        public bool ST_AddSSearchQuery(byte searchTypeId, ushort searchEngineId, int sessionId, int userId, int[] memberIds, string query, ref int queryId, ref int splitSearchId)
        {
            List<int> members = new[] { userId }.Concat((memberIds ?? new int[0]).Where(id => id != userId)).ToList();
            DataRow first = null;
            for (int rank = 0; rank < members.Count; rank++) {
                DataRow row = AddQuery(first == null ? 0 : (int)first["Id"], sessionId, members[rank], userId, 'S', searchTypeId, searchEngineId, query, rank, members.Count);
                first = first ?? row;
            }
            queryId = (int)first["Id"];
            splitSearchId = (int)first["SearchId"];
            return true;
        }

        public int ST_AddMESearchQuery(ushort searchTypeId, ushort searchEngineId, int sessionId, int userId, MEContactSearchEngInfo[] memberEngines, string query)
        {
            int searchId = 0;
            foreach (MEContactSearchEngInfo member in memberEngines)
                searchId = (int)AddQuery(searchId, sessionId, member._contactId, userId, 'M', searchTypeId, member._searchEngineId, query, 0, 1)["SearchId"];
            return searchId;
        }

        public DataSet ST_GetUserQueriesForSessionEx(int userId, int sessionId, ref int maxQueryId)
        {
            int max = maxQueryId;
            List<DataRow> rows = Rows(_queries, q => (int)q["UserId"] == userId && (int)q["SessionId"] == sessionId && (int)q["Id"] > max).ToList();
            maxQueryId = rows.Select(q => (int)q["Id"]).DefaultIfEmpty(max).Max();
            return Answer(new object[] { "QueryId", typeof(int), "SearchId", typeof(int), "SearchTypeId", typeof(ushort),
                    "SearchEngineId", typeof(ushort), "Query", typeof(string), "UserId", typeof(int), "Rank", typeof(int),
                    "OwnerId", typeof(int), "SkipCount", typeof(int) },
                rows.Select(q => new[] { q["Id"], q["SearchId"], q["SearchTypeId"], q["SearchEngineId"], q["Query"], q["UserId"],
                    q["Rank"], q["OwnerId"], q["SkipCount"] }));
        }

        /// <summary>The user's shares of the session's split searches: query id, split search id, sender, query, engine, rank.</summary>
        public DataSet ST_GetSplitSearchDataForSession(int sessionId, int userId, int maxId, out int newMaxId)
        {
            List<DataRow> rows = Rows(_queries, q => (char)q["Kind"] == 'S' && (int)q["SessionId"] == sessionId && (int)q["UserId"] == userId && (int)q["Id"] > maxId).ToList();
            newMaxId = rows.Select(q => (int)q["Id"]).DefaultIfEmpty(maxId).Max();
            return Answer(new object[] { "QueryId", typeof(int), "SearchId", typeof(int), "OwnerId", typeof(int), "Query", typeof(string),
                    "SearchEngineId", typeof(ushort), "Rank", typeof(int) },
                rows.Select(q => new[] { q["Id"], q["SearchId"], q["OwnerId"], q["Query"], q["SearchEngineId"], q["Rank"] }));
        }

        /// <summary>The user's parts of the session's multi-engine searches: query id, search id, sender, query, the user's engine.</summary>
        public DataSet ST_GetMESearchDataForSession(int sessionId, int userId, int maxId, out int newMaxId)
        {
            List<DataRow> rows = Rows(_queries, q => (char)q["Kind"] == 'M' && (int)q["SessionId"] == sessionId && (int)q["UserId"] == userId && (int)q["Id"] > maxId).ToList();
            newMaxId = rows.Select(q => (int)q["Id"]).DefaultIfEmpty(maxId).Max();
            return Answer(new object[] { "QueryId", typeof(int), "SearchId", typeof(int), "OwnerId", typeof(int), "Query", typeof(string),
                    "SearchEngineId", typeof(ushort) },
                rows.Select(q => new[] { q["Id"], q["SearchId"], q["OwnerId"], q["Query"], q["SearchEngineId"] }));
        }

        public int ST_AddClickedUrl(int userId, int sessionId, byte flags, short recTypeId, string url, string title, string keywords, string comment, [XmlElement(DataType = "base64Binary")] byte[] urlHash, [XmlElement(DataType = "base64Binary")] byte[] titleHash)
        {
            DataRow page = Rows(_urls, u => (string)u["Url"] == url).FirstOrDefault() ?? _urls.Rows.Add(null, url);
            DataRow row = _clickedUrls.Rows.Add(null, sessionId, userId, page["Id"], recTypeId, url, title, keywords, comment, flags, urlHash, titleHash);
            return (int)row["Id"];
        }

        /// <summary>The session's ratings and comments above maxId, each page's rows together.</summary>
        public DataSet ST_GetClickedUrlsForSession(int sessionId, int maxId, out int newMaxId)
        {
            List<DataRow> rows = Rows(_clickedUrls, c => (int)c["SessionId"] == sessionId && (int)c["Id"] > maxId)
                .OrderBy(c => (int)c["UrlId"]).ThenBy(c => (int)c["Id"]).ToList();
            newMaxId = rows.Select(c => (int)c["Id"]).DefaultIfEmpty(maxId).Max();
            return Answer(new object[] { "ClickedUrlId", typeof(int), "UserId", typeof(int), "UrlId", typeof(int), "RecTypeId", typeof(short),
                    "Url", typeof(string), "Title", typeof(string), "Keywords", typeof(string), "Comment", typeof(string) },
                rows.Select(c => new[] { c["Id"], c["UserId"], c["UrlId"], c["RecTypeId"], c["Url"], c["Title"], c["Keywords"], c["Comment"] }));
        }

        public void ST_AddLogItem(LogItemType logItemType, int userId, [XmlElement(IsNullable = true)] int? contactId, [XmlElement(IsNullable = true)] int? sessionId, [XmlElement(IsNullable = true)] int? itemId)
        {
            Console.WriteLine("{0} {1} user {2} contact {3} session {4} item {5}", DateTime.Now, logItemType, userId, contactId, sessionId, itemId);
        }
    }
}
