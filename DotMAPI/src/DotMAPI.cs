/*
 * Wraps native MAPI address-list tables and converts property values between managed objects and
 * the native property-value layout. FilteredAddressListCollection owns a table handle that it uses
 * for counting, indexing and lookup by name. Its GetEnumerator opens a second table from the
 * parent list and hands it to AddrListEnumerator, which steps through it with GetNextItem.
 * PropValWriter builds 24-byte native slots by property type, either in HGlobal blocks it tracks
 * and frees after FlatMAPI.SetProperty, or in memory chained with AllocateMore to a caller's array
 * through a static field that Allocate reads. PropValReader decodes the same layout by the type in
 * the returned tag, falls back to a typed empty value when a read fails, and frees the native
 * value afterwards on request.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;

namespace DotMAPI
{
	/// <summary>
	/// Holds one native table of address lists. Count, both indexers and Find all work on that
	/// table, while enumeration works on a separate table that it opens itself.
	/// </summary>
	public class FilteredAddressListCollection : IEnumerable, IDisposable
	{
		protected Store store;
		protected AddressList parent;
		/// <summary>
		/// Owned by this object and closed in Dispose; once it is zero, the methods that pass it to
		/// FlatMAPI have no table to work on.
		/// </summary>
		protected IntPtr hTable = IntPtr.Zero; //opaque table handle

		public FilteredAddressListCollection( Store store, AddressList parent, IntPtr hTable )
		{
			this.hTable = hTable;
			this.store = store;
			this.parent = parent;
		}

		/// <summary>
		/// The handle is zeroed after closing, so a second Dispose does nothing. A failed
		/// CloseTable throws from HrCheck before the zeroing, which leaves the handle set.
		/// </summary>
		public void Dispose()
		{
			if ( hTable != IntPtr.Zero )
			{
				int hr = FlatMAPI.CloseTable( hTable );
				PropertyBag.HrCheck( hr,
					 "Closing AddressList collection" );
				hTable = IntPtr.Zero;
			}
		}

		/// <summary>
		/// The enumerator gets a table of its own, which it closes in its own Dispose.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			IntPtr hEnumTable;
			// The table comes from parent.hList rather than hTable, so enumerating does not move
			// the cursor that Find rewinds and steps.
			int hr = FlatMAPI.GetAddressLists( parent.hList, out hEnumTable );
			PropertyBag.HrCheck( hr, "Getting AddressList enumerator" );
			// foreach calls Dispose on an enumerator that implements IDisposable, which closes
			// hEnumTable when the loop ends.
			return new AddrListEnumerator(store, hEnumTable );
		}

		public int Count
		{
			get
			{
				// Each read asks the native table again; nothing is cached between calls.
				return GetCount();
			}
		}

		public Session Session
		{
			get
			{
				// The session is reached through the store passed to the constructor, so a null
				// store makes this throw.
				return store.session;
			}
		}

		private int GetCount()
		{
			int count;
			int hr = FlatMAPI.GetItemCount( hTable, out count );
			PropertyBag.HrCheck( hr, "Getting addritem count" );
			return count;
		}

		public AddressList this[int index]
		{
			get
			{
				return GetAddressList( index );
			}
		}

		/// <summary>
		/// Forwards to Find, so an unknown name yields null instead of throwing an index error.
		/// </summary>
		public AddressList this[ string name ]
		{
			get
			{
				return Find ( name );
			}
		}

		private AddressList GetAddressList( int index )
		{
			IntPtr hAddrItem;

			// Positional lookup into hTable; an index the table rejects surfaces as the exception
			// thrown by HrCheck.
			int hr = FlatMAPI.GetItemByIndex( hTable, index, out hAddrItem );
			PropertyBag.HrCheck( hr, "Getting addritem by index=" + index );

			// A new wrapper is built on every call, so two reads of the same index give two
			// distinct AddressList objects over the returned handles.
			return new AddressList( store, hAddrItem );
		}

		/// <summary>
		/// Find rewinds the table cursor first. It returns null only when the table runs out. Any
		/// other GetNextItem error throws.
		/// </summary>
		public AddressList Find( string name )
		{
			// Rewinding first means every search scans from the first row, whatever earlier calls
			// to Find did to the cursor.
			int hr = FlatMAPI.ResetTable( hTable );
			PropertyBag.HrCheck( hr, "Resetting addritems" );

			while ( true )
			{
				IntPtr hAddrItem;
				hr = FlatMAPI.GetNextItem( hTable, out hAddrItem );
				if ( hr != 0 )
				{
					if ( hr == NSMapi.MAPI_E_NOT_FOUND )
					{
						return null;
					}
					// Leaves the loop with hr still holding the GetNextItem error, which the throw
					// below reports.
					break;
				}

				object val;
				// 0x3001001F masked with 0xffff gives type 0x001F; if the read fails, GetProperty
				// puts an empty string in val, so that item cannot match a non-empty name.
				hr = PropValReader.GetProperty( hAddrItem, 0x3001001F /* PR_DISPLAY_NAME_W */, out val );
				// Rows whose name cannot be read, or whose value is not a string, are skipped and
				// the scan goes on.
				if ( (hr == 0) && (val != null) && (val is string) )
				{
					string accountName = ( string )val;
					// String equality is ordinal and case-sensitive, and the first matching row
					// wins even when later rows share the name.
					if ( accountName == name )
					{
						return new AddressList( store, hAddrItem );
					}
				}
			}

			// Reached only through the break above, so the exception carries a real MAPI error
			// code and not MAPI_E_NOT_FOUND.
			throw MapiException.Create( "Item '" + name + "' not found", hr );
		}
	}

	/// <summary>
	/// Adds no members; it builds the same object as its base and differs only in type.
	/// </summary>
	public class AddressListCollection : FilteredAddressListCollection
	{
		public AddressListCollection( Store store, AddressList parent, IntPtr hTable )
			: base( store, parent, hTable) {}
	}

	//implements IEnumerator over a virtual MAPI table of addritem objects
	public class AddrListEnumerator : IEnumerator, IDisposable
	{
		protected Session session;
		protected IntPtr hTable = IntPtr.Zero; //opaque table handle
		protected Store store;
		/// <summary>
		/// Zero until the first successful MoveNext, and again only if GetNextItem hands back a
		/// zero handle.
		/// </summary>
		private IntPtr hCurrentAddressList = IntPtr.Zero;

		public AddrListEnumerator(Store store, IntPtr hTable )
		{
			this.store = store;
			this.hTable = hTable;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if ( hTable != IntPtr.Zero )
			{
				int hr = FlatMAPI.CloseTable( hTable );
				PropertyBag.HrCheck( hr,
					"Closing addrItem enumerator" );
				hTable = IntPtr.Zero;
			}
		}

		#endregion

		#region IEnumerator Members

		/// <summary>
		/// Builds a fresh AddressList on each read, so reading Current twice gives two wrappers
		/// over one handle.
		/// </summary>
		public object Current
		{
			get
			{
				return GetCurrent();
			}
		}

		private object GetCurrent()
 		{
 			AddressList item = null;
 			// Before the first MoveNext this stays null instead of throwing as many enumerators
 			// do.
 			if (hCurrentAddressList != IntPtr.Zero)
 			{
				item = new AddressList( store, hCurrentAddressList );
 			}
			return item;
		}

		public bool MoveNext()
		{
			bool moreItems = false;

 			IntPtr hItem;
            // A failing call, including the end of the table, is not thrown; MoveNext just returns
            // false.
            int hr = FlatMAPI.GetNextItem( hTable, out hItem );
            // On failure hCurrentAddressList keeps the previous row, so Current after the end
            // still yields the last item.
            if ( hr == 0 )
            {
                hCurrentAddressList = hItem;
                // A zero handle with success is treated as the end of the rows.
                moreItems = ( hCurrentAddressList != IntPtr.Zero );
            }

			return moreItems;
		}

		public void Reset()
		{
			// Rewinds the native cursor only; hCurrentAddressList keeps its value until the next
			// MoveNext.
			int hr = FlatMAPI.ResetTable( hTable );
			PropertyBag.HrCheck( hr, "Resetting addr items" );
		}

		#endregion
	}

	/// <summary>
	/// Turns a managed value into one native property slot. The storage mode is picked by whether
	/// an allocation list is passed, and Allocate follows the same choice.
	/// </summary>
	public static class PropValWriter
	{
		/// <summary>
		/// Set at the start of each MarshalToNativeCore call and read by Allocate when no list is
		/// given, so all AllocateMore blocks of one property chain to the same parent.
		/// </summary>
		private static IntPtr FirstMemoryAlloc = IntPtr.Zero;

		//CopyMemory is the native win32 api mem copy function.
		[DllImport( "Kernel32.dll", EntryPoint = "RtlMoveMemory", CharSet = CharSet.Ansi )]
		public static extern void CopyMemory( IntPtr dest, IntPtr source, int len );

		static private Int16 BoolToShort( bool bValue )
		{
			if ( bValue == true ) return 1;
			else return 0;
		}

		/// <summary>
		/// Marshals into tracked HGlobal memory, hands the slot to FlatMAPI, then frees every
		/// tracked block whatever hr is; the native call has to be done with the memory by the time
		/// it returns.
		/// </summary>
		public static int SetProperty( IntPtr hItem, uint propId, object obj )
		{
			List< IntPtr > allocations = new List< IntPtr >();

			IntPtr hProp = MarshalToNative( obj, propId, allocations );

			int hr = FlatMAPI.SetProperty( hItem, hProp );

			foreach ( IntPtr pAlloc in allocations )
			{
				Marshal.FreeHGlobal( pAlloc );
			}

			return hr;
		}

		/// <summary>
		/// With a list, the block is tracked for release with FreeHGlobal; without one, it is
		/// chained with AllocateMore to FirstMemoryAlloc, so it is released along with that parent
		/// block.
		/// </summary>
		private static IntPtr Allocate( int len, List< IntPtr > allocations )
		{
			IntPtr ptr;
			if ( allocations == null )
			{
				int hr = FlatMAPI.AllocateMore( len, FirstMemoryAlloc, out ptr );
				PropertyBag.HrCheck( hr, "allocating memory for properties" );
			}
			else
			{
				ptr = Marshal.AllocHGlobal( len );
				allocations.Add( ptr );
			}

			return ptr;
		}

		public static IntPtr MarshalToNative( object obj, uint propId, List< IntPtr > allocations )
		{
			return MarshalToNativeCore( obj, propId, allocations, IntPtr.Zero, IntPtr.Zero );
		}

		/// <summary>
		/// Writes into a slot of an array the caller already owns, so no list is kept and every
		/// value buffer is chained to propArray.
		/// </summary>
		public static IntPtr MarshalToNative( object obj, uint propId, IntPtr propArray, int propIndex )
		{
			// Each native property value slot is 24 bytes: tag at 0, padding at 4, value union at
			// 8, whose counted values put a whole pointer at 12. For example, propIndex 3 lands at
			// propArray + 72.
			IntPtr hProp = propArray + ( propIndex * 24 );
			return MarshalToNativeCore( obj, propId, null, propArray, hProp );
		}

		/// <summary>
		/// With a list, the HGlobal string from StringToHGlobalAnsi is returned as is and is not
		/// added to that list.
		/// </summary>
		private static IntPtr StringToAllocAnsi( string name, List<IntPtr> allocations )
		{
			IntPtr ptr = Marshal.StringToHGlobalAnsi( name );

			if ( allocations == null )  //marshalling property for mapi
			{
				// Every encoded byte up to and with the terminator: the 8-bit encoding (UTF-8 under
				// Mono) can take more than one byte for a character.
				int len = 0;
				// The post-increment counts the zero byte, so "abc" gives len 4.
				while ( Marshal.ReadByte( ptr, len++ ) != 0 ) { }

				IntPtr hAlloc = Allocate( len, null );
				CopyMemory( hAlloc, ptr, len );
				Marshal.FreeHGlobal( ptr );

				ptr = hAlloc;
			}

			return ptr;
		}

		private static IntPtr StringToAllocUni( string name, List<IntPtr> allocations )
		{
			IntPtr ptr = Marshal.StringToHGlobalUni( name );

			if ( allocations == null )  //marshalling property for mapi
			{
				// UTF-16 with terminator: "abc" gives 2 × (3 + 1) = 8 bytes, the size copied
				// below.
				int len = sizeof( Char ) * ( name.Length + 1 );

				IntPtr hAlloc = Allocate( len, null );
				CopyMemory( hAlloc, ptr, len );
				Marshal.FreeHGlobal( ptr );

				ptr = hAlloc;
			}
			return ptr;
		}

		/// <summary>
		/// Writes the tag, zeroes the rest of the slot header, then fills the value union at offset
		/// 8 by the type in the low 16 bits of propId. Each cast unboxes obj, so it must hold
		/// exactly the matching type; a boxed int passed for PT_SHORT throws InvalidCastException.
		/// </summary>
		public static IntPtr MarshalToNativeCore(
			 object obj,
			 uint propId,
			 List<IntPtr> allocations,
			 IntPtr hFirstMemoryAlloc,
			 IntPtr hProp
			 )
		{
			if ( allocations == null )
			{
				// The caller-supplied slot is used as is, and this value becomes the parent for
				// all AllocateMore calls below.
				FirstMemoryAlloc = hFirstMemoryAlloc;
			}
			else
			{
				// The 24-byte slot is allocated first, so it is the first entry in allocations and
				// is freed together with the value buffers.
				hProp = Allocate( 24, allocations );
				FirstMemoryAlloc = IntPtr.Zero;
			}

			// The whole propId goes in as the tag, so the native side sees both the id and the
			// type that picks the union layout below.
			Marshal.WriteInt32( hProp, (int)propId );
			Marshal.WriteInt32( hProp, 4, 0 ); //reserved
			Marshal.WriteInt32( hProp, 8, 0 ); // reserved AndUnion
			Marshal.WriteInt32( hProp, 12, 0 ); //reserved

			IntPtr hVal = hProp + 8; // ( ULONG ulKind; ULONG pad; [union val] )

			int nElem = 0; //num multivalues
			IntPtr hAlloc = IntPtr.Zero;

			// Only the low word picks the layout; for example 0x3001001F gives 0x001F.
			uint pType = propId & 0xffff;
			switch ( pType )
			{
				case PropType.ShortProp: // PT_SHORT
				Marshal.WriteInt16( hVal, (Int16)obj );
				break;

				case PropType.BooleanProp: // PT_BOOLEAN
				Boolean bVal = (Boolean)obj;
				Marshal.WriteInt16( hVal, BoolToShort( bVal ) );
				break;

				case PropType.ObjectProp: // PT_OBJECT
				// Thrown after the slot header is written; HGlobal blocks already in the list are
				// left for the caller's cleanup.
				throw new MapiException( "Embedded object property not supported" );

				case PropType.NullProp: // PT_NULL
				case PropType.IntProp: // PT_LONG
				case PropType.ErrorProp: // PT_ERROR
				Int32 val = (Int32)obj;
				Marshal.WriteInt32( hVal, val );
				break;

				case PropType.FloatProp: // PT_R4
				Single f = (Single)obj;
				Marshal.WriteInt32( hVal, (int)f );
				Marshal.StructureToPtr( f, hVal, false );
				break;

				case PropType.CurrencyProp: // PT_CURRENCY
				// ToOACurrency scales by 10,000 into a 64-bit integer; 1.5m is written as 15000.
				Marshal.WriteInt64( hVal, Decimal.ToOACurrency( (Decimal)obj ) );
				break;

				case PropType.DoubleProp: // PT_DOUBLE
				Double d = (Double)obj;
				Marshal.StructureToPtr( d, hVal, false );
				break;

				case PropType.Int64Prop: // PT_I8
				Int64 l = (Int64)obj;
				Marshal.WriteInt64( hVal, l );
				break;

				case PropType.DateTimeProp: // PT_SYSTIME
				case PropType.AppTimeProp: // PT_APPTIME
				DateTime dt = (DateTime)obj;
				// A PT_SYSTIME is a FILETIME, 100-nanosecond ticks since 1601 UTC (ToFileTime
				// converts from local time, and it throws for dates before 1601); a PT_APPTIME is
				// an OLE automation date, a double count of days since 1899-12-30.
				Marshal.WriteInt64( hVal, pType == PropType.AppTimeProp ? BitConverter.DoubleToInt64Bits( dt.ToOADate() ) : dt.ToFileTime() );
				break;

				case PropType.AnsiProp: // PT_STRING8
				hAlloc = StringToAllocAnsi( (string)obj, allocations );
				Marshal.WriteIntPtr( hVal, hAlloc );
				break;

				case PropType.UnicodeProp: // PT_UNICODE
				hAlloc = StringToAllocUni( (string)obj, allocations );
				Marshal.WriteIntPtr( hVal, hAlloc );
				break;

				case PropType.GuidProp: // PT_CLSID
				Guid guid = ( Guid )obj;
				hAlloc = Allocate( Marshal.SizeOf( guid ), allocations );
				Marshal.StructureToPtr( guid, hAlloc, true );
				Marshal.WriteIntPtr( hVal, hAlloc );
				break;

				case PropType.BinaryProp: // PT_BINARY
				byte[] bin = (byte[])obj;
				// The count sits at offset 0 of the union and the data pointer at offset 4, the
				// same counted layout used by every array case below.
				nElem = bin.Length;
				hAlloc = Allocate( nElem, allocations );
				Marshal.Copy( bin, 0, hAlloc, nElem );
				Marshal.WriteInt32( hVal, 0, nElem );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				break;

				case PropType.ShortArray: // PT_MV_SHORT
				Int16[] shorts = (Int16[])obj;
				nElem = shorts.Length;
				Marshal.WriteInt32( hVal, nElem );
				// Two bytes per element; three shorts need a 6-byte buffer filled one value at a
				// time.
				hAlloc = Allocate( nElem*sizeof(Int16), allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				for ( int j = 0; j < nElem; ++j )
				{
					Marshal.WriteInt16( hAlloc, j * sizeof( Int16 ), shorts[ j ] );
				}
				break;

				case PropType.IntArray: // PT_MV_LONG
				Int32[] ints = (Int32[])obj;
				nElem = ints.Length;
				Marshal.WriteInt32( hVal, nElem );
				hAlloc = Allocate( nElem*sizeof(Int32), allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				Marshal.Copy( ints, 0, hAlloc, nElem );
				break;

				case PropType.FloatArray: // PT_MV_R4
				Single[] singles = (Single[])obj;
				nElem = singles.Length;
				Marshal.WriteInt32( hVal, nElem );
				hAlloc = Allocate( nElem*sizeof(Single), allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				Marshal.Copy( singles, 0, hAlloc, nElem );
				break;

				case PropType.DoubleArray: // PT_MV_DOUBLE
				Double[] doubles = (Double[])obj;
				nElem = doubles.Length;
				Marshal.WriteInt32( hVal, nElem );
				hAlloc = Allocate( nElem*sizeof(Double), allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				Marshal.Copy( doubles, 0, hAlloc, nElem );
				break;

				case PropType.CurrencyArray: // PT_MV_CURRENCY
				case PropType.Int64Array: // PT_MV_I8
				// Currency arrays are first scaled to Int64 by ToOACurrency, so both types share
				// one 8-byte-per-element copy.
				Int64[] ints64 = pType == PropType.CurrencyArray ? Array.ConvertAll( (Decimal[])obj, Decimal.ToOACurrency ) : (Int64[])obj;
				nElem = ints64.Length;
				Marshal.WriteInt32( hVal, nElem );
				hAlloc = Allocate( nElem*sizeof(Int64), allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				Marshal.Copy( ints64, 0, hAlloc, nElem );
				break;

				case PropType.AppTimeArray: // PT_MV_APPTIME
				case PropType.DateTimeArray: // PT_MV_SYSTIME
				DateTime[] dates = ( DateTime[] )obj;
				nElem = dates.Length;
				Marshal.WriteInt32( hVal, nElem );
				// Eight bytes per date; element j is written at offset j × 8, so the fourth date
				// lands at offset 24.
				hAlloc = Allocate( nElem*sizeof(Int64), allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				for ( int j = 0; j < nElem; ++j )
				{
					Marshal.WriteInt64( hAlloc, j*sizeof(Int64), pType == PropType.AppTimeArray ? BitConverter.DoubleToInt64Bits( dates[ j ].ToOADate() ) : dates[ j ].ToFileTime() );
				}
				break;

				case PropType.AnsiArray: // PT_MV_STRING8
				string[] strings = (string[])obj;
				nElem = strings.Length;
				Marshal.WriteInt32( hVal, nElem );
				// One pointer-sized slot per string.
				hAlloc = Allocate( nElem * IntPtr.Size, allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				for ( int j = 0; j < nElem; ++j )
				{
					// Each string gets its own block through the same list, or through
					// AllocateMore when no list is given.
					IntPtr ptrString = StringToAllocAnsi( strings[ j ], allocations );
					Marshal.WriteIntPtr( hAlloc, IntPtr.Size * j, ptrString );
				}
				break;

				case PropType.UnicodeArray: // PT_MV_UNICODE
				strings = (string[])obj;
				nElem = strings.Length;
				Marshal.WriteInt32( hVal, nElem );
				hAlloc = Allocate( nElem * IntPtr.Size, allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				for ( int j = 0; j < nElem; ++j )
				{
					IntPtr ptrString = StringToAllocUni( strings[ j ], allocations );
					Marshal.WriteIntPtr( hAlloc, IntPtr.Size * j, ptrString );
				}
				break;

				case PropType.BinaryArray: // PT_MV_BINARY
				byte[][] arrbin = (byte[][])obj;
				nElem = arrbin.Length;
				Marshal.WriteInt32( hVal, nElem );
				// Each element is a 4-byte count followed by a whole pointer, written at offsets 0
				// and 4.
				int cBytes = 4 + IntPtr.Size;
				hAlloc = Allocate( cBytes * nElem, allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				for ( int j = 0; j < nElem; ++j )
				{
					byte[] curBin = arrbin[j];
					int cb = curBin.Length;
					// On a 64-bit process cBytes is 12, so element 2 starts at hAlloc + 24.
					IntPtr ptrSBinary = hAlloc + ( j * cBytes );
					Marshal.WriteInt32( ptrSBinary, cb );
					IntPtr ptr = Allocate( cb, allocations );
					Marshal.Copy( curBin, 0, ptr, cb );
					Marshal.WriteIntPtr( ptrSBinary, 4, ptr );
				}
				break;

				case PropType.GuidArray: // PT_MV_CLSID
				Guid[] guids = ( Guid[] )obj;
				nElem = guids.Length;
				Marshal.WriteInt32( hVal, nElem );
				// Marshal.SizeOf on Guid gives 16, which matches the fixed 16-byte stride the
				// reader uses.
				int guidSize = Marshal.SizeOf( typeof( Guid ) );
				hAlloc = Allocate( guidSize * nElem, allocations );
				Marshal.WriteIntPtr( hVal, 4, hAlloc );
				for ( int j = 0; j < nElem; ++j )
				{
					IntPtr ptrGuid = hAlloc + ( j * guidSize );
					Marshal.StructureToPtr( guids[ j ], ptrGuid, true );
				}
				break;

				default:
				// Unknown types leave the union at the zeros written above and still return the
				// slot.
				break;
			}

			return hProp;
		}
	}

	/// <summary>
	/// Reads native property values into managed objects, choosing the layout from the type in the
	/// value's own tag.
	/// </summary>
	public static class PropValReader
	{
		private static bool ShortToBool( Int16 val )
		{
			if ( val != 0 ) return true;
			else return false;
		}

		/// <summary>
		/// On a zero item handle hr stays 0 and obj stays null. On a native failure obj becomes the
		/// typed empty value for the requested type, so callers can cast it without a null check.
		/// </summary>
		public static int GetProperty( IntPtr hItem, uint propId, out object obj )
		{
			obj = null;
			int hr = 0;
			if ( hItem != IntPtr.Zero )
			{
				IntPtr hPropVal = IntPtr.Zero;
				bool freeValue;
				// freeValue comes from the native call and tells GetPropValObj whether it must
				// release the returned value.
				hr = FlatMAPI.GetProperty( hItem, propId, out hPropVal, out freeValue );
				if ( hr == 0 )
				{
					hr = GetPropValObj( hPropVal, propId, freeValue, out obj );
					// Only checked in debug builds; in release a failed free is returned to the
					// caller while obj still holds the decoded value.
					System.Diagnostics.Debug.Assert( hr == 0 );
				}
			}

			if ( ( hr != 0 ) && ( obj == null ) )
				obj = GetDefaultObjectForType( propId & 0xffff );

			return hr;
		}

		public static int GetRecipientProperty( IntPtr hAddress, uint propId, out object obj )
		{
			obj = null;
			int hr = 0;
			if ( hAddress != IntPtr.Zero )
			{
				IntPtr hPropVal = IntPtr.Zero;
				hr = FlatMAPI.GetRecipientProperty(
					hAddress,
					propId,
					out hPropVal );
				if ( hr == 0 )
				{
					// Passes false, so the value returned for a recipient is never freed here.
					hr = GetPropValObj( hPropVal, propId, false, out obj );
				}
			}

			if ( ( hr != 0 ) && ( obj == null ) )
				obj = GetDefaultObjectForType( propId & 0xffff );

			return hr;
		}

		/// <summary>
		/// The layout is chosen from the tag stored in the value, not from propId, so a value that
		/// comes back typed PT_ERROR is decoded as an Int32 error code while hr stays 0.
		/// </summary>
		public static int GetPropValObj( IntPtr hProp,
			uint propId,
			bool freeValue,
			out object obj )
		{
			obj = null;
			int hr = 0;

			uint rPropID = (uint)Marshal.ReadInt32( hProp );
			IntPtr hVal = hProp + 8; //( ULONG ulKind ; ULONG padding ; [union val] )

			long val64;
			IntPtr hData = IntPtr.Zero;
			byte[] buf;
			IntPtr hPtr = IntPtr.Zero;
			int nElem = 0;
			short[] shorts;
			int[] integers;
			float[] singles;
			double[] doubles;
			long[] longs;
			DateTime[] dates;
			int j;
			string[] strings;
			IntPtr hAddr;
			Guid[] guids;
			byte[][] bins;
			int cb;
			IntPtr hBin;

			uint pType = rPropID & 0xffff;
			switch ( pType )
			{
				case PropType.ShortProp: // PT_SHORT
				obj = Marshal.ReadInt16( hVal );
				break;

				case PropType.BooleanProp: // PT_BOOLEAN
				obj = ShortToBool( Marshal.ReadInt16( hVal ) );
				break;

				case PropType.ObjectProp: // PT_OBJECT
				throw new MapiException( "Embedded object property not supported" );

				case PropType.NullProp: // PT_NULL
				case PropType.IntProp: // PT_LONG
				case PropType.ErrorProp: // PT_ERROR
				obj = Marshal.ReadInt32( hVal );
				break;

				case PropType.FloatProp: // PT_R4
				// Reads the four bytes as a float, mirroring the StructureToPtr the writer uses
				// for PT_R4.
				obj = (Single)Marshal.PtrToStructure( hVal, typeof( Single ) );
				break;
				
				case PropType.CurrencyProp: // PT_CURRENCY
				obj = Decimal.FromOACurrency( Marshal.ReadInt64( hVal ) );
				break;

				case PropType.DoubleProp: // PT_DOUBLE
				obj = (Double)Marshal.PtrToStructure( hVal, typeof( Double ) );
				break;

				case PropType.Int64Prop: // PT_I8
				obj = Marshal.ReadInt64( hVal );
				break;

				case PropType.DateTimeProp: // PT_SYSTIME
				case PropType.AppTimeProp: // PT_APPTIME
				val64 = Marshal.ReadInt64( hVal );
				// FromFileTime returns local time, which inverts the ToFileTime used when writing;
				// a PT_APPTIME holds an OLE automation date.
				obj = pType == PropType.AppTimeProp ? DateTime.FromOADate( BitConverter.Int64BitsToDouble( val64 ) ) : DateTime.FromFileTime( val64 );
				break;

				case PropType.AnsiProp: // PT_STRING8
				hData = Marshal.ReadIntPtr( hVal );
				obj = Marshal.PtrToStringAnsi( hData );
				break;

				case PropType.UnicodeProp: // PT_UNICODE
				hData = Marshal.ReadIntPtr( hVal );
				obj = Marshal.PtrToStringUni( hData );
				break;

				case PropType.GuidProp: // PT_CLSID
				buf = new byte[16];
				hData = Marshal.ReadIntPtr( hVal );
				// Exactly 16 bytes are copied from the pointer, and the Guid is built from them in
				// that byte order.
				Marshal.Copy( hData, buf, 0, 16 );
				obj = new Guid( buf );
				break;

				case PropType.BinaryProp: // PT_BINARY
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				buf = new byte[nElem];
				// A zero count copies nothing and yields an empty array.
				Marshal.Copy( hData, buf, 0, nElem );
				obj = buf;
				break;

				case PropType.ShortArray: // PT_MV_SHORT
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				shorts = new Int16[nElem];
				Marshal.Copy( hData, shorts, 0, nElem );
				obj = shorts;
				break;

				case PropType.IntArray: // PT_MV_LONG
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				integers = new Int32[nElem];
				Marshal.Copy( hData, integers, 0, nElem );
				obj = integers;
				break;

				case PropType.FloatArray: // PT_MV_R4
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				singles = new Single[nElem];
				Marshal.Copy( hData, singles, 0, nElem );
				obj = singles;
				break;

				case PropType.DoubleArray: // PT_MV_DOUBLE
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				doubles = new Double[nElem];
				Marshal.Copy( hData, doubles, 0, nElem );
				obj = doubles;
				break;

				case PropType.CurrencyArray: // PT_MV_CURRENCY
				case PropType.Int64Array: // PT_MV_I8
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				longs = new Int64[nElem];
				Marshal.Copy( hData, longs, 0, nElem );
				// The cast to object lets both branches of the conditional share one type;
				// currency values are divided back by 10,000.
				obj = pType == PropType.CurrencyArray ? (object)Array.ConvertAll( longs, Decimal.FromOACurrency ) : longs;
				break;

				case PropType.DateTimeArray: // PT_MV_SYSTIME
				case PropType.AppTimeArray: // PT_MV_APPTIME
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				dates = new DateTime[nElem];
				for ( j = 0; j < nElem; ++j )
				{
					val64 = Marshal.ReadInt64( hData, j * 8 );
					dates[ j ] = pType == PropType.AppTimeArray ? DateTime.FromOADate( BitConverter.Int64BitsToDouble( val64 ) ) : DateTime.FromFileTime( val64 );
				}
				obj = dates;
				break;

				case PropType.AnsiArray: // PT_MV_STRING8
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				strings = new string[nElem];
				for ( j = 0; j < nElem; ++j )
				{
					// One pointer-sized slot per string, as the writer lays them out.
					hAddr = Marshal.ReadIntPtr( hData, j * IntPtr.Size );
					strings[ j ] = Marshal.PtrToStringAnsi( hAddr );
				}
				obj = strings;
				break;

				case PropType.UnicodeArray: // PT_MV_UNICODE
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				strings = new string[nElem];
				for ( j = 0; j < nElem; ++j )
				{
					hAddr = Marshal.ReadIntPtr( hData, j * IntPtr.Size );
					strings[ j ] = Marshal.PtrToStringUni( hAddr );
				}
				obj = strings;
				break;

				case PropType.GuidArray: // PT_MV_CLSID
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				guids = new Guid[ nElem ];
				for ( j = 0; j < nElem; ++j )
				{
					buf = new byte[ 16 ];
					hAddr = hData + j*16;
					Marshal.Copy( hAddr, buf, 0, 16 );
					guids[ j ] = new Guid( buf );
				}
				obj = guids;
				break;

				case PropType.BinaryArray: // PT_MV_BINARY
				nElem = Marshal.ReadInt32( hVal );
				hData = Marshal.ReadIntPtr( hVal, 4 );
				bins = new byte[ nElem ][];
				for ( j = 0; j < nElem; ++j )
				{
					// hData is advanced past the count and pointer after each element, so every
					// read here is relative to the current element.
					cb = Marshal.ReadInt32( hData );
					hBin = Marshal.ReadIntPtr( hData, 4 );
					buf = new byte[cb];
					Marshal.Copy( hBin, buf, 0, cb );
					bins[ j ] = buf;
					hData = hData + 4 + IntPtr.Size;
				}
				obj = bins;
				break;
			}

			// Freeing comes last because strings and arrays point into the native block and must
			// be copied into managed objects first; hr then reports the free alone.
			if ( freeValue )
			{
				hr = FlatMAPI.FreePropertyValue( hProp );
			}

			return hr;
		}

		/// <summary>
		/// Gives the value reported when a read fails: zero for numbers, false, DateTime.MinValue,
		/// empty strings and empty arrays. Embedded objects and unlisted types give null.
		/// </summary>
		private static object GetDefaultObjectForType( uint pType )
		{
			object obj = null;
			switch ( pType )
			{
				case PropType.ShortProp: // PT_SHORT
				obj = (Int16)0;
				break;
				case PropType.BooleanProp: // PT_BOOLEAN
				obj = false;
				break;
				case PropType.ObjectProp: // PT_OBJECT
				break;
				case PropType.NullProp: // PT_NULL
				case PropType.IntProp: // PT_LONG
				case PropType.ErrorProp: // PT_ERROR
				obj = (Int32)0;
				break;
				case PropType.FloatProp: // PT_R4
				obj = (Single)0;
				break;
				case PropType.CurrencyProp: // PT_CURRENCY
				obj = (Decimal)0;
				break;
				case PropType.DoubleProp: // PT_DOUBLE
				obj = (Double)0;
				break;
				case PropType.Int64Prop: // PT_I8
				obj = (Int64)0;
				break;
				case PropType.DateTimeProp: // PT_SYSTIME
				case PropType.AppTimeProp: // PT_APPTIME
				obj = new DateTime();
				break;
				case PropType.AnsiProp: // PT_STRING8
				obj = "";
				break;
				case PropType.UnicodeProp: // PT_UNICODE
				obj = "";
				break;
				case PropType.GuidProp: // PT_CLSID
				obj = Guid.Empty;
				break;
				case PropType.BinaryProp: // PT_BINARY
				obj = new byte[0];
				break;
				case PropType.ShortArray: // PT_MV_SHORT
				obj = new Int16[0];
				break;
				case PropType.IntArray: // PT_MV_LONG
				obj = new Int32[0];
				break;
				case PropType.FloatArray: // PT_MV_R4
				obj = new Single[0];
				break;
				case PropType.DoubleArray: // PT_MV_DOUBLE
				obj = new Double[0];
				break;
				case PropType.CurrencyArray: // PT_MV_CURRENCY
				obj = new Decimal[0];
				break;
				case PropType.Int64Array: // PT_MV_I8
				obj = new Int64[0];
				break;
				case PropType.AppTimeArray: // PT_MV_APPTIME
				case PropType.DateTimeArray: // PT_MV_SYSTIME
				obj = new DateTime[0];
				break;
				case PropType.AnsiArray: // PT_MV_STRING8
				obj = new string[0];
				break;
				case PropType.UnicodeArray: // PT_MV_UNICODE
				obj = new string[0];
				break;
				case PropType.GuidArray: // PT_MV_CLSID
				obj = new Guid[ 0 ];
				break;
				case PropType.BinaryArray: // PT_MV_BINARY
				obj = new byte[0][];
				break;
				default:
				break;
			}
			return obj;
		}
	}

	/// <summary>
	/// Plain data holder with public fields and no behaviour of its own.
	/// </summary>
	public class CustomPropInfo
	{
		public Guid guid;
		public string name;
		public uint id;
		public CustomType customType;
	};
}
