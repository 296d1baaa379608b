namespace DotMAPI
{
	/// <summary>
	/// Summary description for PostProps.
	/// </summary>
	public class PostProps:ItemPlusProps
	{
        /// <summary>
        /// Constants are fixed tags usable without Init, unlike SentOn, which is resolved at run
        /// time.
        /// </summary>
        public const uint ExpiryTime=0x00150040;// SYSTIME - The time when one no longer needs to act on a item. [Post]
        public static uint SentOn;
        public const uint SenderEmailAddress=0x0C1F001E;
        public const uint SenderEmailType=0x0C1E001E;
        public const uint SenderName=0x0C1A001E;
        public const uint HTMLBody=0x10130102;	// The MIME body in HTML format. [ALL]
		
        /// <summary>
        /// SentOn is resolved from this named property in GUID set 1, not from the fixed tag
        /// 0x00390040.
        /// </summary>
        static PB sentOn=new PB(1,0x00008236,PropType.DateTimeProp); // overrides 0x00390040
    }
}
