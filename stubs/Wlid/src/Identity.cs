// Stand-in for the Windows Live ID client (sign-in service): identities are kept in this process
// only. A non-empty user name with a non-empty password signs in; the exported auth string signs
// the same user in again, also silently.
using System;
using System.Text;

namespace Wlid
{
    public enum AuthenticationType
    {
        Silent,
    }

    public class IdentityManager
    {
        private const string AuthStringPrefix = "WLID1.0:";

        private IdentityManager()
        {
        }

        public static IdentityManager CreateInstance(Guid appId, string appName)
        {
            return new IdentityManager();
        }

        public Identity CreateIdentity()
        {
            return new Identity(null, false);
        }

        public Identity CreateIdentity(string userName)
        {
            return new Identity(userName, false);
        }

        public Identity CreateIdentityFromAuthString(string authString)
        {
            if (authString == null || !authString.StartsWith(AuthStringPrefix))
            {
                throw new ArgumentException("Not an exported auth string.", "authString");
            }
            Identity identity = new Identity(Encoding.UTF8.GetString(Convert.FromBase64String(authString.Substring(AuthStringPrefix.Length))), true);
            identity.Authenticate(AuthenticationType.Silent);
            return identity;
        }

        internal static string ExportAuthString(string userName)
        {
            return AuthStringPrefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName));
        }
    }

    public class Identity
    {
        private string _userName;
        private bool _fromAuthString;
        private bool _isAuthenticated;

        internal Identity(string userName, bool fromAuthString)
        {
            _userName = userName;
            _fromAuthString = fromAuthString;
        }

        public string UserName
        {
            get { return _userName; }
        }

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
        }

        /// <summary>
        /// Any non-empty name and password sign in here, whereas the Windows Live ID client checks
        /// the password with its sign-in service.
        /// </summary>
        public void Authenticate(string userName, string password)
        {
            _isAuthenticated = !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password);
            if (_isAuthenticated)
            {
                _userName = userName;
            }
        }

        public void Authenticate(AuthenticationType type)
        {
            _isAuthenticated = _fromAuthString && !string.IsNullOrEmpty(_userName);
        }

        public string ExportAuthString()
        {
            if (!_isAuthenticated)
            {
                throw new InvalidOperationException("The identity is not signed in.");
            }
            return IdentityManager.ExportAuthString(_userName);
        }

        public void CloseIdentityHandle()
        {
            _isAuthenticated = false;
        }

        /// <summary>
        /// A ticket for the service and policy, naming the signed-in user.
        /// </summary>
        public string GetTicket(string serviceName, string policy, bool forceRefresh)
        {
            if (!_isAuthenticated)
            {
                throw new InvalidOperationException("The identity is not signed in.");
            }
            // This stub builds the ticket from the user, service and policy itself and ignores
            // forceRefresh, whereas the Windows Live ID client gets its tickets from the sign-in
            // service.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(_userName + "|" + serviceName + "|" + policy));
        }
    }
}
