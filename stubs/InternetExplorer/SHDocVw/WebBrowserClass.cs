// Stands in for Internet Explorer's browser object: it keeps the current page and the history and
// raises the browser's events. No rendering and no network: a page is its URL, and its title is the
// <title> of a local file, else the URL. The frame window that holds it shows the bars.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using mshtml;

namespace SHDocVw
{
    public class WebBrowserClass : InternetExplorer
    {
        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
        public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;
        public event DWebBrowserEvents2_WindowStateChangedEventHandler WindowStateChanged;
        public event DWebBrowserEvents2_WindowEventHandler WindowActivate;
        public event DWebBrowserEvents2_WindowEventHandler WindowMove;
        public event DWebBrowserEvents2_WindowEventHandler WindowResize;
        public event DWebBrowserEvents2_WindowClosingEventHandler WindowClosing;
        public event DWebBrowserEvents2_WindowEventHandler OnQuit;
        public event DWebBrowserEvents2_OnVisibleEventHandler OnVisible;
#pragma warning disable CS0067 // raised by pages' scripts, which are not run here
        public event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;
        public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
        public event DWebBrowserEvents2_WindowSetSizeEventHandler WindowSetHeight;
        public event DWebBrowserEvents2_WindowSetSizeEventHandler WindowSetWidth;
        public event DWebBrowserEvents2_WindowSetSizeEventHandler WindowSetLeft;
        public event DWebBrowserEvents2_WindowSetSizeEventHandler WindowSetTop;
#pragma warning restore CS0067

        private readonly List<string> history = new List<string>();
        private int current = -1;

        public virtual object Document { get; private set; }
        public virtual string LocationURL { get; private set; } = "";
        public virtual string LocationName { get; private set; } = "";
        public virtual tagREADYSTATE ReadyState { get; private set; }

        /// <summary>
        /// Internet Explorer returns at once and raises NavigateComplete2 and DocumentComplete
        /// later from its message loop; this stub raises them before Navigate2 returns. Flags,
        /// TargetFrameName, PostData and Headers reach BeforeNavigate2 handlers but change nothing
        /// else.
        /// </summary>
        public virtual void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            bool cancel = false;
            BeforeNavigate2?.Invoke(this, ref URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers, ref cancel);
            if (cancel)
                return;
            history.RemoveRange(current + 1, history.Count - current - 1);
            history.Add(Convert.ToString(URL));
            Load(++current);
        }

        public virtual void GoBack()
        {
            Go(current - 1);
        }

        public virtual void GoForward()
        {
            Go(current + 1);
        }

        public virtual void Refresh()
        {
            if (current >= 0)
                Load(current);
        }

        /// <summary>
        /// A browser outside a frame window has no bars; the frame overrides this.
        /// </summary>
        public virtual void ShowBrowserBar(ref object pvaClsid, ref object pvarShow, ref object pvarSize)
        {
        }

        // Raised by the frame window that holds this browser.
        public void FireWindowStateChanged(uint dwWindowStateFlags, uint dwValidFlagsMask)
        {
            WindowStateChanged?.Invoke(dwWindowStateFlags, dwValidFlagsMask);
        }

        public void FireWindowActivate()
        {
            WindowActivate?.Invoke();
        }

        public void FireWindowMove()
        {
            WindowMove?.Invoke();
        }

        public void FireWindowResize()
        {
            WindowResize?.Invoke();
        }

        public void FireOnVisible(bool visible)
        {
            OnVisible?.Invoke(visible);
        }

        /// <summary>
        /// Returns true when a handler cancels the closing.
        /// </summary>
        public bool FireWindowClosing()
        {
            bool cancel = false;
            WindowClosing?.Invoke(false, ref cancel);
            return cancel;
        }

        public void FireOnQuit()
        {
            OnQuit?.Invoke();
        }

        private void Go(int index)
        {
            // Internet Explorer answers E_FAIL at either end of the history.
            if (index < 0 || index >= history.Count)
                throw new COMException("Unspecified error", unchecked((int)0x80004005));
            object url = history[index], flags = null, frame = null, postData = null, headers = null;
            bool cancel = false;
            BeforeNavigate2?.Invoke(this, ref url, ref flags, ref frame, ref postData, ref headers, ref cancel);
            if (!cancel)
                Load(current = index);
        }

        /// <summary>
        /// ReadyState goes from LOADING to COMPLETE within this one call, so no caller ever sees
        /// READYSTATE_INTERACTIVE or a half-loaded page, unlike in Internet Explorer.
        /// </summary>
        private void Load(int index)
        {
            string url = history[index];
            object location = url;
            ReadyState = tagREADYSTATE.READYSTATE_LOADING;
            LocationURL = url;
            NavigateComplete2?.Invoke(this, ref location);
            string title = TitleOf(url);
            Document = new HTMLDocumentClass(url, title);
            LocationName = title;
            TitleChange?.Invoke(title);
            ReadyState = tagREADYSTATE.READYSTATE_COMPLETE;
            DocumentComplete?.Invoke(this, ref location);
        }

        private static string TitleOf(string url)
        {
            string path = url;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsFile)
                path = uri.LocalPath;
            if (File.Exists(path))
            {
                Match m = Regex.Match(File.ReadAllText(path), "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (m.Success)
                    return WebUtility.HtmlDecode(m.Groups[1].Value.Trim());
            }
            return url;
        }
    }
}
