namespace GalvoTor
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The band's site; a band tells it when it gains (1) or loses (0) the focus.
    /// </summary>
    [ComImport, Guid("F1DB8392-7331-11D0-8C99-00A0C92DBFE8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInputObjectSite
    {
        void OnFocusChangeIS(
                [MarshalAs(UnmanagedType.IUnknown)]
                Object punkObj,
                Int32 fSetFocus);
    }
}
