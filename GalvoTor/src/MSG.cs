/*
 * Mirrors the Win32 message record, and its field order sets the layout passed by ref.
 */
namespace GalvoTor
{
    using System;
        
    public struct MSG
    {
        public IntPtr hwnd;
        public uint message;
        public uint wParam;
        public int lParam;
        public uint time;
        public POINT pt;
    }
}
