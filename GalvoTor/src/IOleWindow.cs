namespace GalvoTor
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Base of IDockingWindow and IDeskBand; keep this vtable order.
    /// </summary>
    [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleWindow
    {
        void GetWindow(out IntPtr pHwnd);

        void ContextSensitiveHelp([In] bool fEnterMode);
    }
}
