namespace GalvoTor
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// text is the first character of a buffer of cwBuf wide characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OLECMDTEXT
    {
        public UInt32 cmdtextf;
        public UInt32 cwActual;
        public UInt32 cwBuf;
        public char text;
    }
}
