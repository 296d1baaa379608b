/*
 * Holds a numeric property descriptor (guid index, base code and type) as used by the Props
 * classes.
 */
namespace DotMAPI
{
	public struct PB
	{
        public int guidIndex;
        public uint baseCode;
        public uint propType;
        public PB(int guidIndex, uint baseCode, uint propType)
        {
            this.guidIndex=guidIndex;
            this.baseCode=baseCode;
            this.propType=propType;
        }
	}
}
