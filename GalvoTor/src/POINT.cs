/*
 * An integer x and y pair, which MSG embeds as its pt field.
 */
namespace GalvoTor
{
    public struct POINT
    {
        public int x;
        public int y;
    }
}
