// Stand-in for the Windows Live ID SOAP header helper (sign-in service): the header that carries
// the signed-in user's ticket to a web service.
using System.Web.Services.Protocols;

namespace Microsoft.WindowsLive.Id
{
    public class WlidSecurityHeader : SoapHeader
    {
        public string Authorization;
        public string Id;
    }

    public static class WlidUtility
    {
        public static string CreateTicket(Wlid.Identity identity)
        {
            return identity.GetTicket("STService", "MBI", false);
        }
    }
}
