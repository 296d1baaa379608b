using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Text;
using System.Runtime;
using System.Collections.Generic;

namespace STInstallHelper {
    [RunInstaller(true)]
    public class STInstaller : System.Configuration.Install.Installer {
        private String _appDirectory = "";
        
        private const int CSIDL_APPDATA = 0x001A;
        private const int CSIDL_FLAG_CREATE = 0x8000;
        
        [DllImport("mscoree.dll", CharSet=CharSet.Unicode)]
		static extern int GetCORSystemDirectory([MarshalAs(UnmanagedType.LPWStr)] StringBuilder sbBuffer, int nLengthIn, ref int nLengthOut);
		
		[DllImport("shell32.dll")]
		public static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);
		
		[DllImport("user32.dll")]
		static extern IntPtr GetForegroundWindow();
		
		public STInstaller() {}
		
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            
            MessageBox.Show(MainWindow,
            	"SearchTogether is an Internet Explorer application. If Internet Explorer is open, please close it now.", "SearchTogether Setup");
			
			
            // In the uninstall routine, we may not be able to read the Parameters
            // for some unknown reason so save it off for use during this install session
            String appDir = Context.Parameters["AppDir"];
            _appDirectory = appDir;
            
            System.Runtime.InteropServices.RegistrationServices regSrv = new RegistrationServices();
            
            // during upgrade, this install is run twice - the old install, then the new one.
            // during the uninstall phase, these DLLs may already be registered so we try to unregister
            // them here. It may fail if they are already unregisted and that's ok, just continue like normal
            // Actually, during the uninstall, the order is reversed so we are unregistering the new DLLs.
            // BUT, there is a conflict with the prereq installer. The uninstall/install of the 
            // prereq installer results in a degradation of the tlb imports. So now we unregister the LOCAL files
            // here
            try {
            	// Unregister the local copies before registering them again. Failures are
            	// swallowed, since on a first install nothing is registered yet.
            	UnregisterDlls(appDir, regSrv);
            } catch {
            	// empty
            }
            
            // The order matters: the sidebar library is registered first and unregistered last,
            // and the loader component is registered last and unregistered first.
            RegisterDll(appDir, regSrv, "GalvoTor.dll");
            RegisterDll(appDir, regSrv, "STClient.dll");
            RegisterDll(appDir, regSrv, "STAuxClient.dll");
            RegisterDll(appDir, regSrv, "LoadSTClientsBHO.dll");
        }
        
        private static void UnregisterDlls(String strAppDir, RegistrationServices regSrv) {
            try {
                // Each later unregistration sits in a finally, so one failure never stops the
                // rest. Only the last exception thrown reaches the caller.
                UnregisterDll(strAppDir, regSrv, "LoadSTClientsBHO.dll");
            }
	        finally {
	            try {
                    UnregisterDll(strAppDir, regSrv, "STAuxClient.dll");
	            }
	            finally {
		            try {
	                    UnregisterDll(strAppDir, regSrv, "STClient.dll");
		            }
	        	    finally {
	                    // Innermost finally, so this DLL is always attempted even if the three
	                    // unregistrations before it throw. The order is the reverse of
	                    // registration in Install.
	                    UnregisterDll(strAppDir, regSrv, "GalvoTor.dll");
	        	    }
	            }
	        }
        }
        
        public override void Commit(IDictionary savedState)
        {
            base.Commit (savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
			MessageBox.Show(MainWindow,
            	"SearchTogether is an Internet Explorer application. If Internet Explorer is open, please close it now.", "SearchTogether Setup");
           
            // In the uninstall routine, we may not be able to read the Parameters
            // for some unknown reason so save it off for use during this install session
            String appDir = Context.Parameters["AppDir"];
            _appDirectory = appDir;
            
            try {
	            RegistrationServices regSrv = new RegistrationServices();
	            UnregisterDlls(appDir, regSrv);
            }
            catch (Exception) {
            }

            try {
	            // delete all html files in search cache
	            DeleteCachedSearches();
            }
            catch (Exception) {
            }

            // The base Uninstall runs only after cleanup. Because both cleanup steps swallow their
            // exceptions, it always runs.
            base.Uninstall(savedState);
        }
        private static void UnregisterDll(string strAppDir, RegistrationServices regSrv, string dllname) {
        	Assembly assembly = Assembly.LoadFrom(Path.Combine(strAppDir, dllname));
            if (regSrv.UnregisterAssembly(assembly) == false) {
                // No separator is added, so the message runs the product name straight into the
                // DLL name.
                throw new InstallException("Failed to unregister SearchTogether" + dllname);
            }
            assembly = null;
		}
		
        private static void RegisterDll(string strAppDir, RegistrationServices regSrv, string dllname) {
        	Assembly assembly = Assembly.LoadFrom(Path.Combine(strAppDir, dllname));
            // SetCodeBase records the file's path in the registry, so the DLL must stay at AppDir
            // after install.
            if (regSrv.RegisterAssembly(assembly, AssemblyRegistrationFlags.SetCodeBase) == false)
            {
                throw new InstallException("Failed to register SearchTogether" + dllname);
            }
            assembly = null;
		}
		
		private static void DeleteCachedSearches()
		{
			StringBuilder path = new StringBuilder(260);
			// CSIDL_FLAG_CREATE makes the shell create the roaming AppData folder if it is
			// missing. The return code is not checked, so on failure the buffer may be empty. The
			// buffer holds MAX_PATH (260) characters, as the shell call asks.
			SHGetFolderPath(IntPtr.Zero, CSIDL_APPDATA | CSIDL_FLAG_CREATE, IntPtr.Zero, 0, path);
						
			// append on our directory
			String dirPath = Path.Combine(path.ToString(), "SearchTogether");
			
			if (Directory.Exists(dirPath))
			{
				// Only *.htm files at the top level are removed. Subfolders, other files and the
				// SearchTogether folder itself stay.
				String[] htmFileNames = Directory.GetFiles(dirPath, "*.htm");
				
				// Each file is deleted on its own, so one locked or read-only file doesn't stop
				// the others.
				foreach (String fileName in htmFileNames)
				{
					// don't let exceptions get in the way - just skip that file
					try
					{
						File.Delete(fileName);
					}
					catch (Exception)
					{
					}
				}
			}
		}
		
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback (savedState);
        }
        
        /// <summary>
        /// Parents each message box to whatever window is in the foreground, so the prompt shows
        /// above the setup UI. Returns null when there is none, and MessageBox then has no owner.
        /// </summary>
        private static IWin32Window MainWindow {
			get {
				IWin32Window owner = null;
				
				IntPtr hwnd = GetForegroundWindow();
				
				// did we find one?
				if (hwnd != IntPtr.Zero) {
					owner = new Window(hwnd);
				}
				
	            return owner;
			}
        }

		/// <summary>
		/// A minimal IWin32Window wrapper around a raw HWND, used only as a message box owner.
		/// </summary>
		class Window : IWin32Window
	    {
	    	public Window(IntPtr handle)
	    	{
	    		_hwnd = handle;
	    	}
	    
	        IntPtr _hwnd;

			public IntPtr Handle {
				get { return _hwnd; }
			}
	    }
    }
}
