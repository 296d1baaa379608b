// Stands in for Internet Explorer's band site: what a bar receives in SetSite. It hands the bar
// the browser of its window.
using System;
using System.Runtime.InteropServices;
using GalvoTor;
using SHDocVw;

namespace IExplore
{
    class BandSite : IInputObjectSite, Shell_IServiceProvider
    {
        private static readonly Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        private readonly WebBrowserClass browser;

        public BandSite(WebBrowserClass browser)
        {
            this.browser = browser;
        }

        // Focus moves between bars by WinForms itself here, so the site keeps no note of it.
        public void OnFocusChangeIS(object punkObj, int fSetFocus)
        {
        }

        public void QueryService(ref Guid guidService, ref Guid riid, out object ppv)
        {
            if (guidService != SID_SWebBrowserApp)
                throw new COMException("No such service", E_NOINTERFACE);
            ppv = browser;
        }
    }
}
