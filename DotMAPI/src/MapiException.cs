using System;
using System.Runtime.Serialization;

namespace DotMAPI
{
	/// <summary>
	/// This class represents exceptions thrown during Mapi calls.
	/// </summary>
	[Serializable]
	public class MapiException : Exception
	{
		/// <summary>
		/// Stays at the default 0 when a constructor without a code is used.
		/// </summary>
		private MapiErrorCode mapiErrorCode;

		/// <summary>
		/// The Mapi error code related to this exception instance.
		/// </summary>
		public MapiErrorCode MapiErrorCode {
			// Reads 0 for instances built from message only or from an inner exception.
			get {
					return mapiErrorCode;
			}
		}

		/// <summary>
		/// The constructors are internal, so only this assembly can create the exception.
		/// </summary>
		internal MapiException() {
		}

		internal MapiException(string message)
			: base(message)
		{}

		/// <summary>
		/// The raw HRESULT is cast without a check, so codes with no enum member keep their numeric
		/// value.
		/// </summary>
		internal MapiException(string message, int mapiErrorCode) : base(message) {
			this.mapiErrorCode = (MapiErrorCode) mapiErrorCode;
		}

		internal MapiException(string message, Exception inner) : base(message, inner) {
		}

		protected MapiException(SerializationInfo info, StreamingContext context) : base(info, context) {
			mapiErrorCode = (MapiErrorCode) info.GetInt32("MapiErrorCode");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("MapiErrorCode", (int) mapiErrorCode);
		}

		/// <summary>
		/// Create a MapiException of a specific .NET type to avoid
		/// conversions elsewhere.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="mapiErrorCode"></param>
		/// <returns></returns>
		internal static MapiException Create(string message, int mapiErrorCode) {
			// A logon failure and a user cancel get their own subclasses so callers can catch them
			// by type; every other code gives the base class.
			switch ((MapiErrorCode)mapiErrorCode) {
				case MapiErrorCode.MAPI_E_LOGON_FAILED:
					return new MapiLogonFailedException(message, mapiErrorCode);
				case MapiErrorCode.MAPI_E_USER_CANCEL:
					return new MapiUserCancelException(message, mapiErrorCode);
				default:
					return new MapiException(message, mapiErrorCode);
			}
		}
	}

	/// <summary>
	/// This class represents exceptions thrown when a Mapi logon fails.
	/// </summary>
	[Serializable]
	public class MapiLogonFailedException : MapiException {

		/// <summary>
		/// Adds no members; it exists so the type itself can be caught.
		/// </summary>
		internal MapiLogonFailedException() {
		}

		internal MapiLogonFailedException(string message)
			: base(message)
		{}

		/// <summary>
		/// Used by MapiException.Create, so the error code is stored here.
		/// </summary>
		internal MapiLogonFailedException(string message, int mapiErrorCode)
			: base(message, mapiErrorCode)
		{}

		internal MapiLogonFailedException(string message, Exception inner)
			: base(message, inner)
		{}

		protected MapiLogonFailedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}
	}

	/// <summary>
	/// This class represents exceptions thrown when a Mapi call
	/// is cancelled by the user.
	/// </summary>
	[Serializable]
	public class MapiUserCancelException : MapiException {

		/// <summary>
		/// Adds no members; it exists so the type itself can be caught.
		/// </summary>
		internal MapiUserCancelException() {
		}

		internal MapiUserCancelException(string message)
			: base(message)
		{}

		/// <summary>
		/// Used by MapiException.Create, so the error code is stored here.
		/// </summary>
		internal MapiUserCancelException(string message, int mapiErrorCode)
			: base(message, mapiErrorCode)
		{}

		internal MapiUserCancelException(string message, Exception inner)
			: base(message, inner)
		{}

		protected MapiUserCancelException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}
	}
}
