// Stands in for Internet Explorer's SHDocVw type library: the browser interfaces, the ready states
// and the event delegates of DWebBrowserEvents2 that the helper object and the bars use.
using System;

namespace SHDocVw
{
    public enum tagREADYSTATE
    {
        READYSTATE_UNINITIALIZED = 0,
        READYSTATE_LOADING = 1,
        READYSTATE_LOADED = 2,
        READYSTATE_INTERACTIVE = 3,
        READYSTATE_COMPLETE = 4
    }

    /// <summary>
    /// Internet Explorer's IWebBrowser2 has many more members, among them Navigate, Stop and Quit,
    /// and its InternetExplorer interface also carries the DWebBrowserEvents2 events, which here
    /// only WebBrowserClass declares.
    /// </summary>
    public interface IWebBrowser2
    {
        object Document { get; }
        string LocationURL { get; }
        string LocationName { get; }
        tagREADYSTATE ReadyState { get; }
        void Refresh();
        void GoBack();
        void GoForward();
        void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
        void ShowBrowserBar(ref object pvaClsid, ref object pvarShow, ref object pvarSize);
    }

    /// <summary>
    /// The browser as a helper object's site receives it.
    /// </summary>
    public interface InternetExplorer : IWebBrowser2
    {
    }

    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);
    public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object pDisp, ref object URL);
    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);
    public delegate void DWebBrowserEvents2_TitleChangeEventHandler(string Text);
    public delegate void DWebBrowserEvents2_NewWindow2EventHandler(ref object ppDisp, ref bool Cancel);
    public delegate void DWebBrowserEvents2_NewWindow3EventHandler(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl);
    public delegate void DWebBrowserEvents2_WindowStateChangedEventHandler(uint dwWindowStateFlags, uint dwValidFlagsMask);
    public delegate void DWebBrowserEvents2_WindowClosingEventHandler(bool IsChildWindow, ref bool Cancel);
    public delegate void DWebBrowserEvents2_WindowSetSizeEventHandler(int Size);
    public delegate void DWebBrowserEvents2_OnVisibleEventHandler(bool Visible);
    public delegate void DWebBrowserEvents2_WindowEventHandler();
}
