/*
 * Declares a COM command-target interface by its IID. Its members must keep this order, because
 * the order fixes the vtable slots.
 */
namespace GalvoTor
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("b722bccb-4e68-101b-a2bc-00aa00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleCommandTarget
    {
        void QueryStatus(
                ref Guid pguidCmdGroup,
                UInt32 cCmds,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] OLECMD[] prgCmds,
                ref OLECMDTEXT CmdText);


        void Exec(
                ref Guid pguidCmdGroup,
                UInt32 nCmdId,
                UInt32 nCmdExecOpt,
                ref object pvaIn,
                ref object pvaOut);
    }
}
