using STUtils;

namespace STClient
{
    /// <summary>
    /// A session member as shown in one sidebar: the member and the sidebar that shows it.
    /// </summary>
    public class UserClient
    {
        private SessionContact _sessionContact;
        private STClientControl _client;

        public UserClient(SessionContact sessionContact, STClientControl client)
        {
            _sessionContact = sessionContact;
            _client = client;
        }

        public SessionContact SessionContact
        {
            get { return _sessionContact; }
        }

        public STClientControl Client
        {
            get { return _client; }
        }
    }
}
