/*
 * Provides hex conversion between strings and bytes, a way to read an item's property tag list out
 * of native memory, and wrappers that run cabarc.exe to unpack or build cab archives. ExpandCab
 * and BuildCab both locate the tool through GetBinDir and start it through Run, waiting for it to
 * exit. GetBinDir uses Session.InstalledPath when it is set, and otherwise the directory of the
 * module that defines Session.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace DotMAPI
{
    /// <summary>
    /// MAPI32 Utility functions used by managed code, such as Cab file expansion.
    /// </summary>
    static class Utils
    {
        #region Byte/String Util Functions
        public static byte[] GetBytesFromString(string str)
        {
            // Each pair of hex digits becomes one byte, so "0aff" gives {0x0A, 0xFF}. With an odd
            // length, the last Substring call throws.
            byte[] result = new byte[str.Length / 2];

            for (int i = 0; i < str.Length; i = i + 2)
            {
                string tmpStr = str.Substring(i, 2);
                byte tmpByte = byte.Parse(tmpStr, System.Globalization.NumberStyles.HexNumber);
                result[i / 2] = tmpByte;
            }

            return result;
        }

        public static string GetStringFromBytes(Byte[] bytes)
        {
            StringBuilder builder = new StringBuilder();
            foreach (byte b in bytes)
            {
                // The "x2" format gives two lowercase digits per byte, so the output can be read
                // back by GetBytesFromString.
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
        #endregion

        #region Utility Functions
        public static string GetBinDir()
        {
            string binDir = Session.InstalledPath;
            // Both a null and an empty installed path fall back to the assembly location.
            if (binDir == null || binDir == "")
            {
                // Try and get assembly path
                string modFn = typeof(Session).Module.FullyQualifiedName;
                binDir = System.IO.Path.GetDirectoryName(modFn);
            }
            return binDir;
        }

        public static string MakeEmptyTempDir()
        {
            string fn = System.IO.Path.GetTempFileName();
            // GetTempFileName creates a uniquely named empty file. Deleting it and creating a
            // directory under the same name yields a fresh, empty directory.
            System.IO.File.Delete(fn);
            System.IO.Directory.CreateDirectory(fn);
            return fn;
        }
        #endregion

        #region MAPI Utility Functions
        public static uint[] GetPropIdList(IntPtr hItem)
        {
            IntPtr lpPropList;
            int hr = FlatMAPI.GetPropIdList(hItem, out lpPropList);
            PropertyBag.HrCheck(hr, "Getting PropId list");

            // The native buffer holds a 32-bit count at offset 0, followed by 4-byte tags. Tag i
            // is read from offset 4*(i+1), so the third tag is at offset 12.
            Int32 cValues = System.Runtime.InteropServices.Marshal.ReadInt32(lpPropList, 0);


            uint[] propIdList = new uint[cValues];

            for (int i = 0; i < cValues; i++)
            {
                propIdList[i] = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(lpPropList, 4*(i+1));
            }


            // The list is freed only after every tag has been copied into the managed array.
            hr = FlatMAPI.FreePropIdList(lpPropList);
            PropertyBag.HrCheck(hr, "Freeing PropId list");

            return propIdList;
        }
        #endregion

        #region Cab Stuff
        public static bool Run(string fn, string args, bool wait)
        {

            bool success = false;

            System.Diagnostics.ProcessStartInfo psi = new ProcessStartInfo(fn, args);

            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;

            try
            {
                using (Process p = System.Diagnostics.Process.Start(psi))
                {
                    // Success is set once the process starts; the exit code is not examined.
                    success = true;
                    if (wait)
                    {
                        p.WaitForExit();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message, "Error Running: " + fn + " " + args);
                throw ex;
            }

            return success;
        }

        // Paths cannot contain double quotes, so they are removed to keep arguments intact
        private static string StripQuotes(string value)
        {
            return value == null ? null : value.Replace("\"", "");
        }

        public static void ExpandCab(string cabName, string dir, bool recursive)
        {
            cabName = StripQuotes(cabName);
            dir = StripQuotes(dir);

            string fn = GetBinDir() + "\\cabarc.exe";
            // The trailing backslash is doubled inside the quotes: Windows and shell-style argument
            // parsing both read that as one backslash and a closing quote.
            if (!dir.EndsWith("\\"))
            {
                // "C:\out" and "C:\out\" both become "C:\out\\" in quotes, because the else branch
                // drops the existing backslash first.
                dir = "\"" + dir + "\\\\\"";
            }
            else
            {
                dir = "\"" + dir.Substring(0, dir.Length - 1) + "\\\\\"";
            }
            string args = @"x " + "\"" + cabName + "\" " + dir;

            if (recursive)
            {
                // Recursive extraction prepends "-r -p" ahead of the "x" command.
                args = "-r -p " + args;
            }

            Run(fn, args, true);
        }


        public static void BuildCab(string cabName, string dir, Boolean subDir)
        {
            cabName = StripQuotes(cabName);
            dir = StripQuotes(dir);

            string fn = GetBinDir() + "\\cabarc.exe";
            if (!dir.EndsWith("\\"))
            {
                dir = dir + "\\";
            }

            string args = "n " + "\"" + cabName + "\" " + "\"" + dir + "*.*" + "\"";

            if (subDir)
            {
                // Strip the drive letter
                string partialDir = dir;
                // Worked trace for "C:\data\logs\": dropping the drive gives "\data\logs\",
                // dropping the leading slash gives "data\logs\", and dropping the trailing slash
                // gives "data\logs". That value is then passed to -P with a doubled closing
                // backslash.
                if (partialDir.Length > 2 && partialDir[1] == ':')
                {
                    partialDir = partialDir.Substring(2);
                }
                // Strip the leading slash
                if (partialDir.Length > 1 && partialDir[0] == '\\' && partialDir[1] != '\\')
                {
                    partialDir = partialDir.Substring(1);
                }
                // Strip the trailing slash
                if (partialDir.Length > 1)
                {
                    partialDir = partialDir.Substring(0, partialDir.Length - 1);
                }
                string cabDir = "\"" + partialDir + "\\\\\"";
                args = "-r -p -P " + cabDir + " " + args;
            }

            Run(fn, args, true);
        }
        #endregion
    }
}
