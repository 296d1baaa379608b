/*
 * Numeric enums that start at 1: one permission kind, three recommendation values (none, thumbs
 * up, thumbs down) and three search types.
 */
namespace STClient
{
    public enum PermissionType : int
    {
        GetUrl = 1,
    }

    public enum RECOMMEND_TYPES : ushort
    {
        rtNONE = 1,
        rtTHUMBSUP = 2,
        rtTHUMBSDOWN = 3,
    }

    public enum STSearchType : ushort
    {
        eStdSearch = 1,
        eSplitSearch = 2,
        eMESearch = 3,
    }
}
