/*
 * Declares the COM stream-persistence interface, with declaration order matching the vtable. No
 * member uses PreserveSig, so failing HRESULTs surface as exceptions.
 */
namespace GalvoTor
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("00000109-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPersistStream
    {
        void GetClassID(out Guid pClassID);

        void IsDirty();

        void Load(
                [In,
                MarshalAs(UnmanagedType.Interface)]
                Object pStm);

        void Save(
                [In,
                MarshalAs(UnmanagedType.Interface)]
                Object pStm,
                [In]
                    Boolean fClearDirty);

        void GetSizeMax(out UInt64 pcbSize);
    }
}
