/*
 * Declares a COM input-object interface by its IID. Declaration order sets the vtable slots, and
 * the PreserveSig methods return the raw HRESULT instead of throwing.
 */
namespace GalvoTor
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("68284faa-6a48-11d0-8c78-00c04fd918b4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInputObject
    { 
        void UIActivateIO([In] int fActivate, ref MSG lpMsg);

        [PreserveSig]
        int HasFocusIO();

        [PreserveSig]
        int TranslateAcceleratorIO(ref MSG lpMsg);        
    }
}
