/*
 * Holds a command ID and its status flags, one per QueryStatus array entry.
 */
namespace GalvoTor
{
    using System;
        
    public struct OLECMD
    {
        public UInt32 cmdID;
        public UInt32 cmdf;
    }
}
