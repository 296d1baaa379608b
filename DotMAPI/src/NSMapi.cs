/*
 * Holds the numeric MAPI and COM values as int constants, grouped by the property or call they
 * belong to: attachment methods, object types, restriction kinds, importance, logon flags, message
 * flags, relational operators, recipient types, fuzzy-level flags and HRESULT failure codes. Some
 * groups are exclusive values compared with equality, and others are bit flags combined with OR.
 * Because each member is const, its value is copied into every assembly that uses it, so changing
 * a value here takes effect only after those users are rebuilt.
 */
using System;

namespace DotMAPI
{
	/// <summary>
	/// The standard MAPI and COM constants that the enums take their values from.
	/// </summary>
	public class NSMapi
	{
		/// <summary>
		/// S_OK is the only success value here; every failure code below starts with 0x8, so each
		/// is negative as an int and a result can be tested with hr &lt; 0 as well as by comparing
		/// to a name.
		/// </summary>
		public const int S_OK = 0;

		/// <summary>
		/// Attachment methods are one value per attachment, counting up from 1, so they are
		/// compared for equality and never combined.
		/// </summary>
		public const int ATTACH_BY_VALUE = 1;
		public const int ATTACH_BY_REFERENCE = 2;
		public const int ATTACH_BY_REF_RESOLVE = 3;
		public const int ATTACH_BY_REF_ONLY = 4;
		public const int ATTACH_EMBEDDED_MSG = 5;
		public const int ATTACH_OLE = 6;

		/// <summary>
		/// Object types share numbers with other groups (ATTACH_OLE is also 6), so a value means
		/// nothing without knowing which property it was read from.
		/// </summary>
		public const int MAPI_MAILUSER = 6;
		public const int MAPI_DISTLIST = 8;

		/// <summary>
		/// Restriction kinds 0 through 8 select which restriction structure applies; RES_AND,
		/// RES_OR and RES_NOT wrap other restrictions rather than testing a property.
		/// </summary>
		public const int RES_AND = 0;
		public const int RES_OR = 1;
		public const int RES_NOT = 2;
		public const int RES_CONTENT = 3;
		public const int RES_PROPERTY = 4;
		public const int RES_COMPAREPROPS = 5;
		public const int RES_BITMASK = 6;
		public const int RES_SIZE = 7;
		public const int RES_EXIST = 8;

		/// <summary>
		/// Importance rises with the number: low 0, normal 1, high 2.
		/// </summary>
		public const int IMPORTANCE_LOW = 0;
		public const int IMPORTANCE_NORMAL = 1;
		public const int IMPORTANCE_HIGH = 2;

		/// <summary>
		/// Logon flags are single bits ORed together; for example MAPI_LOGON_UI | MAPI_NEW_SESSION
		/// is 0x3, and adding MAPI_EXTENDED gives 0x23.
		/// </summary>
		public const int MAPI_LOGON_UI = 0x00000001;
		public const int MAPI_NEW_SESSION = 0x00000002;
		public const int MAPI_EXTENDED = 0x00000020;
		public const int MAPI_PASSWORD_UI = 0x00020000;

		/// <summary>
		/// Message flags are bits of one value and are tested with AND; a flags value of 0x11 has
		/// MSGFLAG_READ (0x1) and MSGFLAG_HASATTACH (0x10) set but not MSGFLAG_UNSENT (0x8).
		/// </summary>
		public const int MSGFLAG_READ = 0x00000001;
		public const int MSGFLAG_UNMODIFIED = 0x00000002;
		public const int MSGFLAG_SUBMIT = 0x00000004;
		public const int MSGFLAG_UNSENT = 0x00000008;
		public const int MSGFLAG_HASATTACH = 0x00000010;
		public const int MSGFLAG_FROMME = 0x00000020;
		public const int MSGFLAG_ASSOCIATED = 0x00000040;
		public const int MSGFLAG_RESEND = 0x00000080;
		public const int MSGFLAG_RN_PENDING = 0x00000100;
		public const int MSGFLAG_NRN_PENDING = 0x00000200;

		/// <summary>
		/// Relational operators count from 0 and are exclusive values; RELOP_RE is the
		/// regular-expression match.
		/// </summary>
		public const int RELOP_LT = 0;
		public const int RELOP_LE = 1;
		public const int RELOP_GT = 2;
		public const int RELOP_GE = 3;
		public const int RELOP_EQ = 4;
		public const int RELOP_NE = 5;
		public const int RELOP_RE = 6;

		/// <summary>
		/// Recipient types: MAPI_ORIG is the originator, then TO, CC and BCC as 1, 2 and 3.
		/// </summary>
		public const int MAPI_ORIG = 0;
		public const int MAPI_TO = 1;
		public const int MAPI_CC = 2;
		public const int MAPI_BCC = 3;

		/// <summary>
		/// FL_FULLSTRING is 0, so it cannot be detected with AND; it is what a value holds when
		/// neither FL_SUBSTRING nor FL_PREFIX is set.
		/// </summary>
		public const int FL_FULLSTRING = 0x00000000;
		public const int FL_SUBSTRING = 0x00000001;
		public const int FL_PREFIX = 0x00000002;

		/// <summary>
		/// unchecked lets an HRESULT above int.MaxValue be stored as int: 0x80070005 is 2147942405
		/// unsigned and -2147024891 as int, the form in which COM interop reports it.
		/// </summary>
		public const int E_ACCESSDENIED = unchecked((int)0x80070005);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
		public const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

		/// <summary>
		/// The first two are the generic COM codes E_FAIL and E_NOINTERFACE under MAPI names; the
		/// rest share the 0x8004 prefix and differ only in their low word.
		/// </summary>
		public const int MAPI_E_CALL_FAILED = unchecked((int)0x80004005);
		public const int MAPI_E_INTERFACE_NOT_SUPPORTED = unchecked((int)0x80004002);
		public const int MAPI_E_NO_SUPPORT = unchecked((int)0x80040102);
		public const int MAPI_E_BAD_CHARWIDTH = unchecked((int)0x80040103);
		public const int MAPI_E_STRING_TOO_LONG = unchecked((int)0x80040105);
		public const int MAPI_E_UNKNOWN_FLAGS = unchecked((int)0x80040106);
		public const int MAPI_E_INVALID_ENTRYID = unchecked((int)0x80040107);
		public const int MAPI_E_INVALID_OBJECT = unchecked((int)0x80040108);
		public const int MAPI_E_OBJECT_CHANGED = unchecked((int)0x80040109);
		public const int MAPI_E_OBJECT_DELETED = unchecked((int)0x8004010A);
		public const int MAPI_E_BUSY = unchecked((int)0x8004010B);
		public const int MAPI_E_NOT_ENOUGH_DISK = unchecked((int)0x8004010D);
		public const int MAPI_E_NOT_ENOUGH_RESOURCES = unchecked((int)0x8004010E);
		public const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);
		public const int MAPI_E_VERSION = unchecked((int)0x80040110);
		public const int MAPI_E_LOGON_FAILED = unchecked((int)0x80040111);
		public const int MAPI_E_SESSION_LIMIT = unchecked((int)0x80040112);
		public const int MAPI_E_USER_CANCEL = unchecked((int)0x80040113);
		public const int MAPI_E_UNABLE_TO_ABORT = unchecked((int)0x80040114);
		public const int MAPI_E_NETWORK_ERROR = unchecked((int)0x80040115);
		public const int MAPI_E_DISK_ERROR = unchecked((int)0x80040116);
		public const int MAPI_E_TOO_COMPLEX = unchecked((int)0x80040117);
		public const int MAPI_E_BAD_COLUMN = unchecked((int)0x80040118);
		public const int MAPI_E_EXTENDED_ERROR = unchecked((int)0x80040119);
		public const int MAPI_E_COMPUTED = unchecked((int)0x8004011A);
		public const int MAPI_E_CORRUPT_DATA = unchecked((int)0x8004011B);
		public const int MAPI_E_UNCONFIGURED = unchecked((int)0x8004011C);
		public const int MAPI_E_FAILONEPROVIDER = unchecked((int)0x8004011D);
		public const int MAPI_E_UNKNOWN_CPID = unchecked((int)0x8004011E);
		public const int MAPI_E_UNKNOWN_LCID = unchecked((int)0x8004011F);
		public const int MAPI_E_PASSWORD_CHANGE_REQUIRED = unchecked((int)0x80040120);
		public const int MAPI_E_PASSWORD_EXPIRED = unchecked((int)0x80040121);
		public const int MAPI_E_INVALID_WORKSTATION_ACCOUNT = unchecked((int)0x80040122);
		public const int MAPI_E_INVALID_ACCESS_TIME = unchecked((int)0x80040123);
		public const int MAPI_E_ACCOUNT_DISABLED = unchecked((int)0x80040124);
		public const int MAPI_E_END_OF_SESSION = unchecked((int)0x80040200);
		public const int MAPI_E_UNKNOWN_ENTRYID = unchecked((int)0x80040201);
		public const int MAPI_E_MISSING_REQUIRED_COLUMN = unchecked((int)0x80040202);
		public const int MAPI_E_BAD_VALUE = unchecked((int)0x80040301);
		public const int MAPI_E_INVALID_TYPE = unchecked((int)0x80040302);
		public const int MAPI_E_TYPE_NO_SUPPORT = unchecked((int)0x80040303);
		public const int MAPI_E_UNEXPECTED_TYPE = unchecked((int)0x80040304);
		public const int MAPI_E_TOO_BIG = unchecked((int)0x80040305);
		public const int MAPI_E_DECLINE_COPY = unchecked((int)0x80040306);
		public const int MAPI_E_UNEXPECTED_ID = unchecked((int)0x80040307);
		public const int MAPI_E_UNABLE_TO_COMPLETE = unchecked((int)0x80040400);
		public const int MAPI_E_TIMEOUT = unchecked((int)0x80040401);
		public const int MAPI_E_TABLE_EMPTY = unchecked((int)0x80040402);
		public const int MAPI_E_TABLE_TOO_BIG = unchecked((int)0x80040403);
		public const int MAPI_E_INVALID_BOOKMARK = unchecked((int)0x80040405);
		public const int MAPI_E_WAIT = unchecked((int)0x80040500);
		public const int MAPI_E_CANCEL = unchecked((int)0x80040501);
		public const int MAPI_E_NOT_ME = unchecked((int)0x80040502);
		public const int MAPI_E_CORRUPT_STORE = unchecked((int)0x80040600);
		public const int MAPI_E_NOT_IN_QUEUE = unchecked((int)0x80040601);
		public const int MAPI_E_NO_SUPPRESS = unchecked((int)0x80040602);
		public const int MAPI_E_COLLISION = unchecked((int)0x80040604);
		public const int MAPI_E_NOT_INITIALIZED = unchecked((int)0x80040605);
		public const int MAPI_E_NON_STANDARD = unchecked((int)0x80040606);
		public const int MAPI_E_NO_RECIPIENTS = unchecked((int)0x80040607);
		public const int MAPI_E_SUBMITTED = unchecked((int)0x80040608);
		public const int MAPI_E_HAS_FOLDERS = unchecked((int)0x80040609);
		public const int MAPI_E_HAS_MESSAGES = unchecked((int)0x8004060A);
		public const int MAPI_E_FOLDER_CYCLE = unchecked((int)0x8004060B);
		public const int MAPI_E_STORE_FULL = unchecked((int)0x8004060C);
		public const int MAPI_E_AMBIGUOUS_RECIP = unchecked((int)0x80040700);
	}
}
