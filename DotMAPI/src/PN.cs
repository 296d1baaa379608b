/*
 * Same shape as PB, but identifies the property by a string name instead of a numeric base code.
 */
namespace DotMAPI
{
	public struct PN
	{
        public int guidIndex;
        public string name;
        public uint propType;
        public PN(int guidIndex, string name, uint propType)
        {
            this.guidIndex=guidIndex;
            this.name=name;
            this.propType=propType;
        }
	}
}
