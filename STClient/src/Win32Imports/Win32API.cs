/*
 * Exposes shell32 and user32 functions through P/Invoke for finding a special folder's path and
 * moving around the window tree, and wraps EnumChildWindows so a caller receives the child windows
 * as a list instead of through a callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Win32Imports
{
    public enum CSIDL
    {
        /// <summary>
        /// The CSIDL value for the per-user roaming application data folder, passed as nFolder to
        /// SHGetFolderPath.
        /// </summary>
        APPDATA = 0x1A,
    }

    public struct WindowInfo
    {
        public IntPtr hWnd;
    }

    public static class Win32API
    {
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        /// <summary>
        /// Declared without a CharSet, so the ANSI SHGetFolderPathA is bound; the result is an
        /// HRESULT that is 0 on success, and pszPath needs room for 260 characters.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        /// <summary>
        /// Every descendant window of hWndParent, in the order EnumChildWindows gives them.
        /// </summary>
        public static List<WindowInfo> GetChildWindows(IntPtr hWndParent)
        {
            List<WindowInfo> windows = new List<WindowInfo>();
            // The callback adds each handle to the captured list and returns true so enumeration
            // never stops early; EnumChildWindows runs it synchronously, so the list is complete
            // when this method returns.
            EnumChildWindows(hWndParent, delegate(IntPtr hWnd, IntPtr lParam)
            {
                WindowInfo info;
                info.hWnd = hWnd;
                windows.Add(info);
                return true;
            }, IntPtr.Zero);
            return windows;
        }
    }
}
