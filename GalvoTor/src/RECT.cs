/*
 * Four integer edges, laid out left, top, right, bottom in declaration order.
 */
namespace GalvoTor
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
