/*
 * Flag bits for new windows. Each member is one distinct bit, so values combine with OR, and the
 * later group starts at bit 16.
 */
namespace GalvoTor
{
    public enum NWMF : uint
    {
        NWMF_UNLOADING = 1u,
        NWMF_USERINITED = 2u,
        NWMF_FIRST = 4u,
        NWMF_OVERRIDEKEY = 8u,
        NWMF_SHOWHELP = 0x10u,
        NWMF_HTMLDIALOG = 0x20u,
        NWMF_FROMDIALOGCHILD = 0x40u,
        NWMF_USERREQUESTED = 0x80u,
        NWMF_USERALLOWED = 0x100u,
        NWMF_FORCEWINDOW = 0x10000u,
        NWMF_FORCETAB = 0x20000u,
        NWMF_SUGGESTWINDOW = 0x40000u,
        NWMF_SUGGESTTAB = 0x80000u,
        NWMF_INACTIVETAB = 0x100000u
    }
}
