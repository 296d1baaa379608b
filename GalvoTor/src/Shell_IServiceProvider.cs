/*
 * COM service lookup: QueryService takes a service GUID and a requested interface IID, and returns
 * the interface pointer through ppv.
 */
namespace GalvoTor
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("6d5140c1-7436-11ce-8034-00aa006009fa"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface Shell_IServiceProvider
    {
        void QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);
    }
}
