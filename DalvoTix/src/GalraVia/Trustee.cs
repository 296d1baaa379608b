using Microsoft.Win32;
using System.Text.RegularExpressions;
using DalvoTix.BRANELOR.Tools; 
namespace GalraVia
{
    /// <summary> 
    /// Trustee object will help you store secrets in the Windows Registry, protected with DPAPI. 
    /// 
    /// This class include:
    ///  - an easy scripting interface
    ///  - COM/DCOM access
    ///  - .NET compatible
    /// 
    /// Note: COM/DCOM does not expose the static methods, use the static methods if you use the .NET
    ///       DLL directly.
    /// </summary>
    public class Trustee
    {
        /// <summary> 
        /// Set a secret in LocalMachine (Be sure the KeyName will be GalraVia.Trustee.XXXX) 
        /// for accessible by COM/DCOM clients.
        /// </summary> 
        /// <param name="KeyName">Secret Name To Store</param> 
        /// <param name="KeyValue">Secret To Store</param>
        public void COMSetSecret(string KeyName, string KeyValue) {
                // COM clients cannot see the static methods, so this instance method just forwards
                // to SetSecret.
                SetSecret(KeyName, KeyValue);
        }

        /// <summary> 
        /// Set a secret in LocalMachine (Be sure the KeyName will be GalraVia.Trustee.XXXX) 
        /// for accessible by EXE or .NET clients.
        /// </summary> 
        /// <param name="KeyName">Secret Name To Store</param> 
        /// <param name="KeyValue">Secret To Store Local Machine Mode</param>  
        public static void SetSecret(string KeyName, string KeyValue)
        {
            RegistryKey Key;
            // The input is split at its last backslash, so "SOFTWARE\App\Pwd" gives subkey
            // "SOFTWARE\App" and value name "Pwd". Only a trailing run of word characters counts
            // as the value name. If the last segment holds other characters, the whole input
            // becomes the subkey path.
            string KeyRoot = Regex.Split(KeyName, @"\\\w+$", RegexOptions.RightToLeft)[0];
            KeyName = Regex.Match(KeyName, @"\w+$").Value;
            // The subkey is opened writable and created when missing, so the path need not exist
            // beforehand.
            Key = Registry.LocalMachine.OpenSubKey(KeyRoot, true);
            if (Key == null)
                Key=Registry.LocalMachine.CreateSubKey(KeyRoot);
            // The registry holds the base64 DPAPI output, protected with an empty description,
            // never the plain text.
            KeyValue = Cryptor.ProtectData(KeyValue, "");
            Key.SetValue(KeyName, KeyValue);
            Key.Close();
        }

        /// <summary> 
        /// Retrieve a secret in LocalMachine (Be sure the KeyName will be GalraVia.Trustee.XXXX) 
        /// for accessible by COM/DCOM clients.
        /// </summary> 
        /// <param name="KeyName">Secret Name To Retrieve</param> 
        public string COMGetSecret(string KeyName)
        {
           return GetSecret(KeyName);
        }

        /// <summary> 
        /// Retrieve a secret in LocalMachine (Be sure the KeyName will be GalraVia.Trustee.XXXX) 
        /// for accessible by EXE or .NET clients.
        /// </summary> 
        /// <param name="KeyName">Secret Name To Retrieve</param> 
        public static string GetSecret(string KeyName)
        {
            RegistryKey Key;
            string KeyRoot = Regex.Split(KeyName, @"\\\w+$", RegexOptions.RightToLeft)[0];
            KeyName = Regex.Match(KeyName, @"\w+$").Value;
            // Returns "" when the subkey or value is missing. A value that is present must be a
            // string. A value that fails to decode or decrypt raises an exception instead of
            // returning "".
            string Secret = ""; 
            Key = Registry.LocalMachine.OpenSubKey(KeyRoot);
            if (Key!=null )
            {
                Secret = (string)Key.GetValue(KeyName);
                string description;
                if (Secret != null)
                    Secret = Cryptor.UnprotectData(Secret, out description);
                else
                    Secret = "";
                Key.Close();
            }
            return Secret;
        }

        /// <summary>
        /// Uses the same path handling as SetSecret but under HKEY_CURRENT_USER. Cryptor still
        /// protects with the local-machine flag here.
        /// </summary>
        public static void SetUserSecret(string KeyName, string KeyValue)
        {
            RegistryKey Key;
            string KeyRoot = Regex.Split(KeyName, @"\\\w+$", RegexOptions.RightToLeft)[0];
            KeyName = Regex.Match(KeyName, @"\w+$").Value;
            Key = Registry.CurrentUser.OpenSubKey(KeyRoot, true);
            if (Key == null)
                Key = Registry.CurrentUser.CreateSubKey(KeyRoot);
            KeyValue = Cryptor.ProtectData(KeyValue, "");
            Key.SetValue(KeyName, KeyValue);
            Key.Close();
        }
        /// <summary>
        /// Mirrors GetSecret under HKEY_CURRENT_USER, returning "" for a missing subkey or value in
        /// the same way.
        /// </summary>
        public static string GetUserSecret(string KeyName)
        {
            RegistryKey Key;
            string KeyRoot = Regex.Split(KeyName, @"\\\w+$", RegexOptions.RightToLeft)[0];
            KeyName = Regex.Match(KeyName, @"\w+$").Value;
            string Secret = "";
            Key = Registry.CurrentUser.OpenSubKey(KeyRoot);
            if (Key != null)
            {
                Secret = (string)Key.GetValue(KeyName);
                string description;
                if (Secret != null)
                    Secret = Cryptor.UnprotectData(Secret, out description);
                else
                    Secret = "";
                Key.Close();
            }
            return Secret;
        }

        
    }
}
