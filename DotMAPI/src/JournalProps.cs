/*
 * Journal item property tags: ContactNames is a fixed tag, while each public static tag is left
 * unset here and has a private PB of the same lowercase name holding guid index 7, a base code and
 * a type.
 */
using System;

namespace DotMAPI {
	/// <summary>
	/// Summary description for JournalProps.
	/// </summary>
	public class JournalProps : ItemPlusProps
	{
        public JournalProps()
        {}
        public const uint ContactNames=0x0E04101E;	// Multiple Names
        /// <summary>
        /// These are zero unless assigned elsewhere; AllProps.Init passes this type to
        /// BaseProps.Init.
        /// </summary>
        public static uint Duration;
        public static uint Start;
        public static uint End;
        public static uint DocPrinted;
        public static uint DocSaved;
        public static uint DocRouted;
        public static uint DocPosted;
        static PB duration=new PB(7,0x00008707,PropType.IntProp);
        static PB start		=new PB(7,0x00008706,PropType.DateTimeProp);
        static PB end=new PB(7,0x00008708,PropType.DateTimeProp);
        static PB docPrinted=new PB(7,0x0000870E,PropType.BooleanProp);
        static PB docSaved=new PB(7,0x0000870F,PropType.BooleanProp);
        static PB docRouted=new PB(7,0x00008710,PropType.BooleanProp);
        static PB docPosted=new PB(7,0x00008711,PropType.BooleanProp);
	}
}
