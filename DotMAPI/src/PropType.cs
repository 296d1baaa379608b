namespace DotMAPI
{
	/// <summary>
	/// Types for MAPI Properties
	/// </summary>
	public class PropType
	{
		/// <summary>
		/// for properties that do not have a value
		/// </summary>
		public const int NullProp		= 0x0001;
		/// <summary>
		/// for 2-byte (Int16) signed integers
		/// </summary>
		public const int ShortProp		= 0x0002;
		/// <summary>
		/// for 4-byte (Int32) signed integers
		/// </summary>
		public const int IntProp		= 0x0003;
		/// <summary>
		/// for IEEE floats (4-bytes)
		/// </summary>
		public const int FloatProp		= 0x0004;
		/// <summary>
		/// for IEEE doubles (8-bytes)
		/// </summary>
		public const int DoubleProp		= 0x0005;
		/// <summary>
		/// for a currency type
		/// </summary>
		public const int CurrencyProp	= 0x0006;
		/// <summary>
		/// for an application time
		/// </summary>
		public const int AppTimeProp	= 0x0007;
		/// <summary>
		/// for a 32-bit MAPI error value
		/// </summary>
		public const int ErrorProp		= 0x000A;
		/// <summary>
		/// for Boolean values
		/// </summary>
		public const int BooleanProp	= 0x000B;
		/// <summary>
		/// for embedded message objects
		/// </summary>
		public const int ObjectProp		= 0x000D;
		/// <summary>
		/// for eight-byte (Int64) signed integers
		/// </summary>
		public const int Int64Prop		= 0x0014;
		/// <summary>
		/// for 8-bit character strings
		/// </summary>
		public const int AnsiProp		= 0x001E;
		/// <summary>
		/// for double-byte Unicode strings
		/// </summary>
		public const int UnicodeProp	= 0x001F ;
		/// <summary>
		/// for date/time values
		/// </summary>
		public const int DateTimeProp	= 0x0040;
		/// <summary>
		/// for OLE GUIDs
		/// </summary>
		public const int GuidProp		= 0x0048;
		///<summary>
		/// for variable length blocks
		/// </summary>
		public const int BinaryProp		= 0x0102;

		///<summary>
		/// Array of two-byte signed short integers
		/// </summary>
		public const int ShortArray		= 0x1002;
		///<summary>
		/// Array of four-byte (Int32) signed integers
		/// </summary>
		public const int IntArray		= 0x1003;
		///<summary>
		/// Array of floats (4-byte type)
		/// </summary>
		public const int FloatArray		= 0x1004;
		///<summary>
		/// Array of OLE doubles (8-byte)
		/// </summary>
		public const int DoubleArray	= 0x1005;
		///<summary>
		/// Array of Currency types (each currency type is an LARGE_INTEGER, aka an 8-byte signed Int64)
		/// </summary>
		public const int CurrencyArray	= 0x1006;
		///<summary>
		/// Array of Application-time types (each app-time type is actually represented by a double)
		/// </summary>
		public const int AppTimeArray	= 0x1007;
		///<summary>
		/// Array of 8-byte (Int64) signed integers
		/// </summary>
		public const int Int64Array		= 0x1014;
		///<summary>
		/// Array of one-byte, 7-bit characters
		/// </summary>
		public const int AnsiArray		= 0x101E;
		///<summary>
		/// Array of Double-byte Unicode strings
		/// </summary>
		public const int UnicodeArray	= 0x101F;
		///<summary>
		/// Array of System time as 64-bit integers
		/// </summary>
		public const int DateTimeArray	= 0x1040;
		///<summary>
		/// Array of OLE globally-unique identifiers (GUIDs)
		/// </summary>
		public const int GuidArray		= 0x1048;
		///<summary>
		/// Array of variable-length binary blocks
		/// </summary>
		public const int BinaryArray	= 0x1102;

		//the original constants from which PropType names are derived are standard, but
		//below PropType names are given more familiar programming names.  Note, the actual hex numbers
		//are the same:

		///<summary>
		/// for 8-bit character strings
		///</summary>
		public const int StringProp = AnsiProp;		//value is 0x1E

		///<summary>
		/// Array of one-byte, 7-bit characters
		///</summary>
		public const int StringArray = AnsiArray;
	}
}
