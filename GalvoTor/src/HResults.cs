namespace GalvoTor
{
    /// <summary>
    /// The success codes the band's PreserveSig methods return.
    /// </summary>
    public enum HResults
    {
        S_OK = 0,
        S_FALSE = 1
    }
}
