using System;
using System.Text; 
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace DalvoTix.BRANELOR.Tools 
{ 
    /// <summary>
    /// Wraps Windows DPAPI. Each call allocates unmanaged blobs held in _din and _dout, and Dispose
    /// frees whichever are set and resets them. This lets one instance be reused and makes a second
    /// Dispose do nothing.
    /// </summary>
    public class Cryptor : IDisposable
    {
        Boolean _localmachine;
        DATA_BLOB _dout = new DATA_BLOB(0, System.IntPtr.Zero);
        DATA_BLOB _din = new DATA_BLOB(0, System.IntPtr.Zero);

/// <summary>
/// Field order and types must match the native DATA_BLOB, with the byte count first and the pointer
/// second, because the struct is passed by ref to crypt32.
/// </summary>
private struct DATA_BLOB
        {
            public Int32 cbData;
            public IntPtr pbData;

            public DATA_BLOB(int cb, IntPtr pb)
            {
                this.cbData = cb;
                this.pbData = pb;
            }
        }

        
        private enum CRYPTPROTECT_FLAGS
        {
            CRYPTPROTECT_UI_FORBIDDEN = 0x1,
            CRYPTPROTECT_LOCAL_MACHINE = 0x4,
        }

[DllImport("crypt32.dll", SetLastError = true)]
        private static extern bool CryptProtectData(
            ref DATA_BLOB pDataIn,
            [MarshalAs(UnmanagedType.LPWStr)] string szDataDescr,
            UInt32 pOptionalEntropy,
            UInt32 pvReserved,
            UInt32 pPromptStruct,
            CRYPTPROTECT_FLAGS dwFlags,
            ref DATA_BLOB pDataOut);

[DllImport("crypt32.dll", SetLastError = true)]
        private static extern bool CryptUnprotectData(
            ref DATA_BLOB pDataIn,
            [MarshalAs(UnmanagedType.LPWStr)]
            out string ppszDataDescr,
            UInt32 pOptionalEntropy,
            UInt32 pvReserved,
            UInt32 pPromptStruct,
            CRYPTPROTECT_FLAGS dwFlags,
            ref DATA_BLOB pDataOut);

        // Property giving the Windows DPAPI encryption mode
        CRYPTPROTECT_FLAGS Flags
        {
            // Both branches include CRYPTPROTECT_LOCAL_MACHINE. LocalMachineMode only decides
            // whether CRYPTPROTECT_UI_FORBIDDEN is added.
            get
            {
                return (_localmachine == true) ? 
                       (CRYPTPROTECT_FLAGS.CRYPTPROTECT_LOCAL_MACHINE | CRYPTPROTECT_FLAGS.CRYPTPROTECT_UI_FORBIDDEN) : 
                       CRYPTPROTECT_FLAGS.CRYPTPROTECT_LOCAL_MACHINE;
            }
        }

     
        public Boolean LocalMachineMode
        {
            get
            {
                return _localmachine;
            }
            set
            {
                _localmachine = value;
            }
        }
	/// <summary> 
        /// Protects and encode the specified Data, using the optional Description.
        /// Uses the machine (local) DPAPI storage mode
        /// </summary>
        /// <param name="Data">Clear text data to protect</param>
        /// <param name="Description">Optional description text</param>
        /// <returns>Encoded and encrypted data</returns>
        public static string ProtectData(string Data, string Description)
        {
            // A new instance starts with LocalMachineMode false, so these static helpers always
            // pass CRYPTPROTECT_LOCAL_MACHINE alone.
            using (Cryptor c = new Cryptor())
            {
                 return c.InternalProtectData(Data, Description);
            }
        }
	/// <summary>
        /// Decrypts and decode the specified Data and returns the optional Description.
        /// Uses the machine (local) DPAPI storage mode
        /// </summary>
        /// <param name="Data">Encrypted and encoded data to unprotect</param>
        /// <param name="Description">Out description value placeholder</param>
        /// <returns>Decrypted clear text data</returns>
        public static string UnprotectData(string Data, out string Description)
        {
            using (Cryptor c = new Cryptor())
            {
                return c.InternalUnprotectData(Data, out Description);
            }
        }
	/// <summary>
	/// Text is encoded as UTF-16 before protection, and the protected bytes are returned as base64;
	/// for example "ab" becomes 4 input bytes. InternalUnprotectData reverses both steps, so the
	/// two encodings must change together.
	/// </summary>
	string InternalProtectData(string Data, string Description)
        {
            // Initialize input and output buffers and free the out buffer
            // of any existing data

            byte[] inData = Encoding.Unicode.GetBytes(Data);
            // Freeing before allocating keeps buffers from an earlier call on this instance from
            // leaking.
            Dispose();
            _din.pbData = Marshal.AllocHGlobal(inData.Length);
            _din.cbData = inData.Length;
            Marshal.Copy(inData, 0, _din.pbData, inData.Length);

            // Perform the Data Protection encryption
            if (!CryptProtectData(ref _din, Description, 0, 0, 0, Flags, ref _dout))
            {
                // Buffers are released before the throw, so a failed call leaves nothing
                // allocated.
                Dispose();
                // Retrieve the last Win32 error to pass to the calling code
                // via the exception.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // encrypted data is now stored in _dout
            // Copy to a local array and convert to base-64 encoded string
            byte[] outData = new byte[_dout.cbData];
            // The result is copied into managed memory before Dispose, because Dispose frees
            // _dout.pbData.
            Marshal.Copy(_dout.pbData, outData, 0, _dout.cbData);
            string encData = Convert.ToBase64String(outData);

            // Dispose releases all local memory and resets the class back
            // to its default state
            Dispose();
            return encData;
        }

        string InternalUnprotectData(string Data, out string Description)
        {
            // Initialize input & output memory buffers and free any curren
            // allocations for the output buffer
            byte[] inData = Convert.FromBase64String(Data);
            // Malformed base64 makes Convert.FromBase64String throw FormatException before any
            // unmanaged memory is allocated.
            Dispose();
            _din.pbData = Marshal.AllocHGlobal(inData.Length);
            _din.cbData = inData.Length;
            Marshal.Copy(inData, 0, _din.pbData, inData.Length);

            // Perform decryption
            if (!CryptUnprotectData(ref _din, out Description, 0, 0, 0, Flags, ref _dout))
            {
                Dispose();
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // Copy decrypted data to local array, then dispose
            byte[] outData = new byte[_dout.cbData];
            Marshal.Copy(_dout.pbData, outData, 0, _dout.cbData);
            // This must use the same UTF-16 encoding that InternalProtectData used, or the text
            // comes back garbled.
            string sData = Encoding.Unicode.GetString(outData);
            Dispose();

            return sData;
        }
/// <summary>
/// Each buffer is freed only when its pointer is non-zero and is then reset to an empty blob, so
/// repeated calls free nothing twice.
/// </summary>
public void Dispose()
        {
            // Release out buffer and reset to defaults
            if (_dout.pbData != System.IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_dout.pbData);
                _dout = new DATA_BLOB(0, System.IntPtr.Zero);
            }

            // Release input buffer and reset to defaults
            if (_din.pbData != System.IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_din.pbData);
                _din = new DATA_BLOB(0, System.IntPtr.Zero);
            }
        }
}

}
