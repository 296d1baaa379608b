using System;

namespace DotMAPI
{
    public enum AnsiFlags
    {
        /// <summary>
        /// Flag values, meant to be combined with a bitwise OR.
        /// </summary>
        IgnoreCase =0x00010000,
        IgnoreNonSpace =0x00020000,
        Loose =0x00040000
    }
    public enum AppointmentAddressType
    {
        /// <summary>
        /// The order gives the implicit values 0 to 3; reordering changes stored values.
        /// </summary>
        Optional,           // Optional attendee
        Organizer,          // Organizer of the meeting
        Required,           // Required attendee
        Resource
    };
    public enum AttachType
    {
        None         =0, 
        /// <summary>
        /// These values come from the NSMapi constants, so they match the native attach-method
        /// values.
        /// </summary>
        ByValue      =NSMapi.ATTACH_BY_VALUE,
        ByReference  =NSMapi.ATTACH_BY_REFERENCE,
        ByRefResolve =NSMapi.ATTACH_BY_REF_RESOLVE,
        ByRefOnly    =NSMapi.ATTACH_BY_REF_ONLY,
        EmbededMsg   =NSMapi.ATTACH_EMBEDDED_MSG,
        Ole          =NSMapi.ATTACH_OLE
    }
    /// <summary>
    /// If the format of the message body is not known when getting these properties, 
    /// the Client, or a messaging user on behalf of the Client, first sets the 
    /// PR_BODY_HTML or PR_INTERNET_CPID properties (if available) on the message. If 
    /// the values of these properties are not known but it is known whether the format 
    /// is HTML or rich text, this can be specified by setting a nonzero value for the 
    /// secondary byte of PR_MSG_EDITOR_FORMAT.
    /// </summary>
    public enum BodyFormat
    {        // PR_MSG_EDITOR_FORMAT primary byte is...
        /// <summary>
        /// The value is the primary byte of PR_MSG_EDITOR_FORMAT.
        /// </summary>
        HTML        =2,         // EDITOR_FORMAT_HTML
        Plain       =1,         // EDITOR_FORMAT_PLAINTEXT
        RichText    =3,         // EDITOR_FORMAT_RTF
        Unspecified =0          // EDITOR_FORMAT_DONTKNOW
    }
    public enum CustomType
    {
        Name,
        Number
    }
    /// <summary>
    /// Bits of a recurrence's day mask (Sunday = 1 ... Saturday = 0x40); they do not match
    /// System.DayOfWeek, so never cast between the two.
    /// </summary>
    public enum DayOfWeek
    {
        Sunday      =0x01,
        Monday      =0x02,
        Tuesday     =0x04,
        Wednesday   =0x08,
        Thursday    =0x10,
        Friday      =0x20,
        Saturday    =0x40
    }
    public enum EntryType
    {
        /// <summary>
        /// Values are the MAPI object types, so they can be compared directly with a native object
        /// type.
        /// </summary>
        Contact              =NSMapi.MAPI_MAILUSER,
        DistributionList     =NSMapi.MAPI_DISTLIST
    }
    public enum FilterType
    {
        And         =NSMapi.RES_AND,		// filter on logical AND results.
        Or          =NSMapi.RES_OR,		// filter on logical OR results.
        Not         =NSMapi.RES_NOT,		// filter on logical NOT of single filter.
        Text        =NSMapi.RES_CONTENT,	// filter on text strings.
        Value       =NSMapi.RES_PROPERTY,	// filter on single value.
        /// <summary>
        /// Compares two properties with each other rather than a property with a constant.
        /// </summary>
        Prop        =NSMapi.RES_COMPAREPROPS,	// compare two properties. More studly sounding name than CompareProps.
        BitMask     =NSMapi.RES_BITMASK,		// filter on bitmask
        Size        =NSMapi.RES_SIZE,		// filter based on value of property data.
        Exists      =NSMapi.RES_EXIST		// filter based soley on existence of the property.
    }
    public enum FolderType
    {
        /// <summary>
        /// Implicit values start at 0 in this order.
        /// </summary>
        Mail,
        Calendar,
        Contact, 
        Task, 
        Note, 
        	Journal
    }
    public enum Gender
    {
        Unspecified =0,
        Female      =1,
        /// <summary>
        /// The stored value 2 is what matters here; renaming this member changes code that uses it,
        /// not data.
        /// </summary>
        Mail        =2
    }
    public enum Importance
    {
        Low    =NSMapi.IMPORTANCE_LOW,
        Normal =NSMapi.IMPORTANCE_NORMAL,
        High   =NSMapi.IMPORTANCE_HIGH
    }
    public enum ItemType
    {
        /// <summary>
        /// Unknown is set far apart so that new item types can be added after DistributionList
        /// without a clash.
        /// </summary>
        Mail =0,
        Appointment,
        Contact,
        Task,
        Journal,
        Note,
        Post,
        DistributionList,
        Unknown =999
    }
    public enum LogOnFlags
    {
        UseUI =NSMapi.MAPI_LOGON_UI,
        /// <summary>
        /// NoCache, ForceDownload, Dialog and UseDefault are given as raw values rather than NSMapi
        /// constants.
        /// </summary>
        NoCache =0x00000100,
        PasswordUI =NSMapi.MAPI_PASSWORD_UI,
        NewSession =NSMapi.MAPI_NEW_SESSION,
        ForceDownload =0x00001000,
        ExtendedMAPI =NSMapi.MAPI_EXTENDED,
        Dialog =0x00000008,	        // Display a dialog if not already logged on.
        UseDefault =0x00000040
    }
    public enum ModifyType
    {
        /// <summary>
        /// Set is 0 and the others are single bits, so Set cannot be detected with a bit test.
        /// </summary>
        Set     =0,
        Add     =2,
        Modify  =4,
        Remove  =8
    }
    public enum MsgFlag
    {
        /// <summary>
        /// All of these are bits of PR_MESSAGE_FLAGS and may be combined.
        /// </summary>
        WasRead=NSMapi.MSGFLAG_READ,		            // PR_MESSAGE_FLAGS
        Unmodified=NSMapi.MSGFLAG_UNMODIFIED,           // PR_MESSAGE_FLAGS
        Submit=NSMapi.MSGFLAG_SUBMIT,		            // PR_MESSAGE_FLAGS
        Unsent=NSMapi.MSGFLAG_UNSENT,		            // PR_MESSAGE_FLAGS
        HasAttach=NSMapi.MSGFLAG_HASATTACH,	            // PR_MESSAGE_FLAGS
        FromMe=NSMapi.MSGFLAG_FROMME,		            // PR_MESSAGE_FLAGS
        Associated=NSMapi.MSGFLAG_ASSOCIATED,           // PR_MESSAGE_FLAGS
        Resend=NSMapi.MSGFLAG_RESEND,		            // PR_MESSAGE_FLAGS
        RnPending=NSMapi.MSGFLAG_RN_PENDING,            // PR_MESSAGE_FLAGS
        NrnPending=NSMapi.MSGFLAG_NRN_PENDING           // PR_MESSAGE_FLAGS
    }
    public enum NoteColor
    {
        /// <summary>
        /// The numbers are the stored color indexes; the hex comments give the display color of
        /// each.
        /// </summary>
        Blue    =0,    // #9DA2E1
        Green   =1,   // #98DA93
        Pink    =2,    // #E0BBE3
        Yellow  =3,  // #F5F993
        White   =4    // #EEEEEE
    }
    public enum PropOp
    {
        /// <summary>
        /// Values are the MAPI relational operators used in property and compare filters.
        /// </summary>
        Lss     =NSMapi.RELOP_LT,
        Leq     =NSMapi.RELOP_LE,
        Gtr     =NSMapi.RELOP_GT,
        Geq     =NSMapi.RELOP_GE,
        Eql     =NSMapi.RELOP_EQ,
        Neq     =NSMapi.RELOP_NE,
        RegExp  =NSMapi.RELOP_RE
    }; 
    /// <summary>
    /// PropValue: used by PropOp filters Prop() and Value()
    /// </summary>
    public struct PropValue
    {
        /// <summary>
        /// Field order and types set the memory layout; dwAlignPad keeps value aligned after the
        /// 4-byte tag.
        /// </summary>
        public uint ulPropTag;
        public uint dwAlignPad;
        public long value;
    }
    public enum RecipientType
    {
        /// <summary>
        /// Values are the MAPI recipient types, so they go straight into the native recipient type.
        /// </summary>
        Originator  =NSMapi.MAPI_ORIG,			// Sent by
        To          =NSMapi.MAPI_TO,			// Addressed to
        Cc          =NSMapi.MAPI_CC,			// Carbon Copied to
        Bcc         =NSMapi.MAPI_BCC			// Blind Carbon Copied to
    }
    public enum SelectedAddressType
    {
        None,
        Home,
        Business,
        Other
    };
    public enum TaskAddressType
    {
        /// <summary>
        /// Implicit values 0 and 1 in this order.
        /// </summary>
        FinalStatus,
        Update
    }
    public enum TaskStatus
    {
        /// <summary>
        /// Implicit values 0 to 4; reordering changes the stored status.
        /// </summary>
        Open,
        InProgress,
        Completed,
        WaitingForSomeoneElse,
        Deferred
    }
    public enum TerminationType
    {
        /// <summary>
        /// Says how a recurrence ends: at a date, after a set count, or never.
        /// </summary>
        EndDate     =0,
        FixedNumber =1,
        Never       =2
    }
    public enum TextMatch
    {
        /// <summary>
        /// Values are the MAPI fuzzy-level flags for content filters.
        /// </summary>
        FullString  =    NSMapi.FL_FULLSTRING,
        Substring   =    NSMapi.FL_SUBSTRING,
        Prefix      = NSMapi.FL_PREFIX
    }
    public enum MapiErrorCode : int
    {
        /// <summary>
        /// Values are the native HRESULTs, so a failed call's code can be cast straight to this
        /// enum.
        /// </summary>
        MAPI_E_INTERFACE_NOT_SUPPORTED   = NSMapi.MAPI_E_INTERFACE_NOT_SUPPORTED,
        MAPI_E_CALL_FAILED               = NSMapi.MAPI_E_CALL_FAILED,
        MAPI_E_NO_SUPPORT                = NSMapi.MAPI_E_NO_SUPPORT,
        MAPI_E_BAD_CHARWIDTH             = NSMapi.MAPI_E_BAD_CHARWIDTH,
        MAPI_E_STRING_TOO_LONG           = NSMapi.MAPI_E_STRING_TOO_LONG,
        MAPI_E_UNKNOWN_FLAGS             = NSMapi.MAPI_E_UNKNOWN_FLAGS,
        MAPI_E_INVALID_ENTRYID           = NSMapi.MAPI_E_INVALID_ENTRYID,
        MAPI_E_INVALID_OBJECT            = NSMapi.MAPI_E_INVALID_OBJECT,
        MAPI_E_OBJECT_CHANGED            = NSMapi.MAPI_E_OBJECT_CHANGED,
        MAPI_E_OBJECT_DELETED            = NSMapi.MAPI_E_OBJECT_DELETED,
        MAPI_E_BUSY                      = NSMapi.MAPI_E_BUSY,
        MAPI_E_NOT_ENOUGH_DISK           = NSMapi.MAPI_E_NOT_ENOUGH_DISK,
        MAPI_E_NOT_ENOUGH_RESOURCES      = NSMapi.MAPI_E_NOT_ENOUGH_RESOURCES,
        MAPI_E_NOT_FOUND                 = NSMapi.MAPI_E_NOT_FOUND,
        MAPI_E_VERSION                   = NSMapi.MAPI_E_VERSION,
        MAPI_E_LOGON_FAILED              = NSMapi.MAPI_E_LOGON_FAILED,
        MAPI_E_SESSION_LIMIT             = NSMapi.MAPI_E_SESSION_LIMIT,
        MAPI_E_USER_CANCEL               = NSMapi.MAPI_E_USER_CANCEL,
        MAPI_E_UNABLE_TO_ABORT           = NSMapi.MAPI_E_UNABLE_TO_ABORT,
        MAPI_E_NETWORK_ERROR             = NSMapi.MAPI_E_NETWORK_ERROR,
        MAPI_E_DISK_ERROR                = NSMapi.MAPI_E_DISK_ERROR,
        MAPI_E_TOO_COMPLEX               = NSMapi.MAPI_E_TOO_COMPLEX,
        MAPI_E_BAD_COLUMN                = NSMapi.MAPI_E_BAD_COLUMN,
        MAPI_E_EXTENDED_ERROR            = NSMapi.MAPI_E_EXTENDED_ERROR,
        MAPI_E_COMPUTED                  = NSMapi.MAPI_E_COMPUTED,
        MAPI_E_CORRUPT_DATA              = NSMapi.MAPI_E_CORRUPT_DATA,
        MAPI_E_UNCONFIGURED              = NSMapi.MAPI_E_UNCONFIGURED,
        MAPI_E_FAILONEPROVIDER           = NSMapi.MAPI_E_FAILONEPROVIDER,
        MAPI_E_UNKNOWN_CPID              = NSMapi.MAPI_E_UNKNOWN_CPID,
        MAPI_E_UNKNOWN_LCID              = NSMapi.MAPI_E_UNKNOWN_LCID,
        MAPI_E_PASSWORD_CHANGE_REQUIRED  = NSMapi.MAPI_E_PASSWORD_CHANGE_REQUIRED,
        MAPI_E_PASSWORD_EXPIRED          = NSMapi.MAPI_E_PASSWORD_EXPIRED,
        MAPI_E_INVALID_WORKSTATION_ACCOUNT = NSMapi.MAPI_E_INVALID_WORKSTATION_ACCOUNT,
        MAPI_E_INVALID_ACCESS_TIME       = NSMapi.MAPI_E_INVALID_ACCESS_TIME,
        MAPI_E_ACCOUNT_DISABLED          = NSMapi.MAPI_E_ACCOUNT_DISABLED,
        MAPI_E_END_OF_SESSION            = NSMapi.MAPI_E_END_OF_SESSION,
        MAPI_E_UNKNOWN_ENTRYID           = NSMapi.MAPI_E_UNKNOWN_ENTRYID,
        MAPI_E_MISSING_REQUIRED_COLUMN   = NSMapi.MAPI_E_MISSING_REQUIRED_COLUMN,
        MAPI_E_BAD_VALUE                 = NSMapi.MAPI_E_BAD_VALUE,
        MAPI_E_INVALID_TYPE              = NSMapi.MAPI_E_INVALID_TYPE,
        MAPI_E_TYPE_NO_SUPPORT           = NSMapi.MAPI_E_TYPE_NO_SUPPORT,
        MAPI_E_UNEXPECTED_TYPE           = NSMapi.MAPI_E_UNEXPECTED_TYPE,
        MAPI_E_TOO_BIG                   = NSMapi.MAPI_E_TOO_BIG,
        MAPI_E_DECLINE_COPY              = NSMapi.MAPI_E_DECLINE_COPY,
        MAPI_E_UNEXPECTED_ID             = NSMapi.MAPI_E_UNEXPECTED_ID,
        MAPI_E_UNABLE_TO_COMPLETE        = NSMapi.MAPI_E_UNABLE_TO_COMPLETE,
        MAPI_E_TIMEOUT                   = NSMapi.MAPI_E_TIMEOUT,
        MAPI_E_TABLE_EMPTY               = NSMapi.MAPI_E_TABLE_EMPTY,
        MAPI_E_TABLE_TOO_BIG             = NSMapi.MAPI_E_TABLE_TOO_BIG,
        MAPI_E_INVALID_BOOKMARK          = NSMapi.MAPI_E_INVALID_BOOKMARK,
        MAPI_E_WAIT                      = NSMapi.MAPI_E_WAIT,
        MAPI_E_CANCEL                    = NSMapi.MAPI_E_CANCEL,
        MAPI_E_NOT_ME                    = NSMapi.MAPI_E_NOT_ME,
        MAPI_E_CORRUPT_STORE             = NSMapi.MAPI_E_CORRUPT_STORE,
        MAPI_E_NOT_IN_QUEUE              = NSMapi.MAPI_E_NOT_IN_QUEUE,
        MAPI_E_NO_SUPPRESS               = NSMapi.MAPI_E_NO_SUPPRESS,
        MAPI_E_COLLISION                 = NSMapi.MAPI_E_COLLISION,
        MAPI_E_NOT_INITIALIZED           = NSMapi.MAPI_E_NOT_INITIALIZED,
        MAPI_E_NON_STANDARD              = NSMapi.MAPI_E_NON_STANDARD,
        MAPI_E_NO_RECIPIENTS             = NSMapi.MAPI_E_NO_RECIPIENTS,
        MAPI_E_SUBMITTED                 = NSMapi.MAPI_E_SUBMITTED,
        MAPI_E_HAS_FOLDERS               = NSMapi.MAPI_E_HAS_FOLDERS,
        MAPI_E_HAS_MESSAGES              = NSMapi.MAPI_E_HAS_MESSAGES,
        MAPI_E_FOLDER_CYCLE              = NSMapi.MAPI_E_FOLDER_CYCLE,
        MAPI_E_STORE_FULL                = NSMapi.MAPI_E_STORE_FULL,
        MAPI_E_AMBIGUOUS_RECIP           = NSMapi.MAPI_E_AMBIGUOUS_RECIP,
        /// <summary>
        /// These three map to generic COM errors rather than MAPI-specific codes.
        /// </summary>
        MAPI_E_INVALID_PARAMETER         = NSMapi.E_INVALIDARG,
        MAPI_E_NOT_ENOUGH_MEMORY         = NSMapi.E_OUTOFMEMORY,
        MAPI_E_NO_ACCESS                 = NSMapi.E_ACCESSDENIED,
    }
}
