/*
 * Base user control for a band hosted in Internet Explorer or the shell. It implements the desk
 * band, docking window, input object and site COM interfaces, and derived classes extend it by
 * overriding the empty virtual hooks. When the host calls SetSite, the control asks the site's
 * service provider for the browser and wraps it in m_WebBrowser. It then subscribes each browser
 * event to a private handler that forwards to the matching Handle_Browser_* hook, and calls
 * DoMiscActivity and RegisterCustomControls. Focus changes from WinForms events and window
 * messages are reported to the site through FocusChange, while key presses arrive in
 * TranslateAcceleratorIO. The static COM register and unregister functions write and remove the
 * registry entries for the band, choosing them by the style flags in the class's attribute.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using SHDocVw;
using LoadSTClientsBHO;

namespace GalvoTor
{
  public partial class DORROVIKExplorerBar : UserControl, IDeskBand,
                                          IObjectWithSite,
                                          IInputObject,
                                          IOleWindow,
                                          IDockingWindow,
                                          IMSRSidebarProperties

  {
 

    /// <summary>
    /// Managed form of the structure passed by reference to FlashWindowEx; the flash helpers fill
    /// cbSize from Marshal.SizeOf of this type before the call.
    /// </summary>
    public struct FLASHWINFO
    {
      public ushort cbSize;
      public nint hwnd;
      public uint dwFlags;
      public ushort uCount;
      public uint dwTimeout;
    }

    /// <summary>
    /// Window message ids compared against MSG and Message values in TranslateAcceleratorIO and
    /// WndProc; WM_KEYDOWN through WM_KEYLAST bound the key-message range tested there.
    /// </summary>
    public const int WM_ACTIVATE = 0x0006;
    public const int WM_COMMAND = 0x0111;
    public const int WM_CHAR = 0x0102;
    public const int WM_KEYDOWN = 0x0100;
    public const int WM_KEYUP = 0x0101;
    public const int WM_KEYLAST = 0x0109;
    public const int WM_LBUTTONDOWN = 0x0201;
    public const int WM_NCLBUTTONDOWN = 0x0a1;
    public const int WM_MOUSEACTIVATE = 0x0021;



    /// <summary>
    /// Parameterless callback type accepted by InvokeAsync.
    /// </summary>
    protected delegate void VoidDelagate();


    [DllImport("User32.dll")]
    private static extern bool FlashWindow(nint hWnd, bool bInvert);

    [DllImport("User32.dll")]
    static extern bool FlashWindowEx(ref FLASHWINFO pfwi);

    [DllImport("User32.dll")]
    private static extern bool SetForegroundWindow(int hwnd);
    
    /// <summary>
    /// Service and interface ids passed to QueryService in SetSite to get the browser object from
    /// the site.
    /// </summary>
    public Guid IID_IWebBrowserApp = new Guid("{0002DF05-0000-0000-C000-000000000046}");
    public Guid IID_IWebBrowser2   = new Guid("{D30C1661-CDAF-11d0-8A3E-00C04FC9E26E}");
    public Guid IID_IServiceProvider = new Guid("{6d5140c1-7436-11ce-8034-00aa006009fa}");
    
    [DllImport("kernel32", CharSet=CharSet.Unicode, SetLastError = true)]
    public static extern uint GetLastError();

    [DllImport("user32.dll", CallingConvention=CallingConvention.Winapi)]
    public static extern int SendMessage(
        nint hWnd,      // handle to destination window
        uint Msg,       // message
        uint wParam,    // first message parameter
        int lParam      // second message parameter
        );

    /// <summary>
    /// Flashes the given window through FlashWindowEx and returns its result, or returns false
    /// without any call when hWnd is zero. onlyIfInBackground chooses between two fixed flag sets,
    /// and numFlashes and flashMs go straight into uCount and dwTimeout.
    /// </summary>
    public bool FlashWindow(nint hWnd, 
                                bool onlyIfInBackground,
                                bool onlyIfNotAlreadyInverted,
                                ushort numFlashes,
                                uint flashMs)
    {
      if (hWnd != IntPtr.Zero)
      {
        // Fill with these to flash until we click on it
        FLASHWINFO pfwi = new FLASHWINFO();
        pfwi.cbSize  = (ushort)Marshal.SizeOf(typeof(FLASHWINFO));
        pfwi.hwnd    = hWnd;
        if (onlyIfInBackground)
        {
          pfwi.dwFlags = 0x00000002 | 0x0000000C;
        }
        else
        {
          pfwi.dwFlags = 0x00000003;
        }
        pfwi.uCount     = numFlashes;
        pfwi.dwTimeout  = flashMs;

        return FlashWindowEx( ref pfwi ); 
      }
      return false;
    }

    /// <summary>
    /// Same flashing as FlashWindow, but aimed at m_ParHwnd; while that field is still zero, as the
    /// constructor leaves it, nothing flashes and the result is false.
    /// </summary>
    public bool FlashParentWindow(bool onlyIfInBackground,
                                      bool onlyIfNotAlreadyInverted,
                                      ushort numFlashes,
                                      uint flashMs)
    {
      if (m_ParHwnd != IntPtr.Zero)
      {
        // Fill with these to flash until we click on it
        FLASHWINFO pfwi = new FLASHWINFO();
        pfwi.cbSize  = (ushort)Marshal.SizeOf(typeof(FLASHWINFO));
        pfwi.hwnd    = m_ParHwnd;
        if (onlyIfInBackground)
        {
          pfwi.dwFlags = 0x00000002 | 0x0000000C;
        }
        else
        {
          pfwi.dwFlags = 0x00000003;
        }
        pfwi.uCount     = numFlashes;
        pfwi.dwTimeout  = flashMs;

        return FlashWindowEx( ref pfwi ); 
      }
      return false;
    }

    /// <summary>
    /// Receives a copy of each message that WndProc does not handle itself (anything but
    /// WM_MOUSEACTIVATE and WM_COMMAND), just before base processing; changes to the copy do not
    /// reach base.WndProc.
    /// </summary>
    public virtual void HandleUserDefinedEvents(System.Windows.Forms.Message m)
    {
    }
  
    /// <summary>
    /// Called from SetSite right after the browser has been wrapped and its events attached, so an
    /// override can already use m_WebBrowser.
    /// </summary>
    public virtual void DoMiscActivity()
    {
    }

    /// <summary>
    /// Called from SetSite when the host passes a null site; it is the counterpart of
    /// RegisterCustomControls.
    /// </summary>
    public virtual void UnRegister()
    {
    }

    /// <summary>
    /// The Handle_Browser_* methods from here on are empty extension points. Each browser event
    /// reaches one of them through a private forwarder hooked up in Init_BrowserEvents. Ref
    /// arguments such as Cancel are passed through, so an override that sets Cancel changes what
    /// the browser receives.
    /// </summary>
    public virtual void Handle_Browser_BeforeNavigate2(object  pDisp, 
                                                           ref object  URL, 
                                                           ref object  Flags, 
                                                           ref object  TargetFrameName, 
                                                           ref object  PostData, 
                                                           ref object  Headers, 
                                                           ref bool Cancel )
    {
    }

		
    public virtual void Handle_Browser_TitleChange(string  Text)
    {
    }

		
    public virtual void Handle_Browser_DocumentComplete(object  pDisp, ref object  URL)
    {
    }


    public virtual void Handle_Browser_NewWindow2( ref object  ppDisp, ref bool  Cancel)
    {
    }

		
    public virtual void Handle_Browser_WindowActivate()
    {
    }
		
    public virtual void Handle_Browser_WindowClosing(bool  IsChildWindow, ref bool  Cancel)
    {
    }

    public virtual void Handle_Browser_WindowMove()
    {
    }

		
    public virtual void Handle_Browser_WindowResize()
    {
    }

    public virtual void Handle_Browser_WindowHeight(int Height)
    {
    }


    public virtual void Handle_Browser_WindowWidth(int Width)
    {
    }

    public virtual void Handle_Browser_WindowLeft(int  Left)
    {
    }

    public virtual void Handle_Browser_WindowTop(int  Top)
    {
    }

    public virtual void Handle_Browser_Quit()
    {
    }

    public virtual void Handle_Browser_Visible(bool  fVisible)
    {
    }

   
    public virtual void Handle_Browser_NavigateComplete(object  pDisp,
                                                            ref object  URL)
    {
    }

    public virtual void Handle_Browser_NewWindow3(ref object  ppDisp,
                                                      ref bool  Cancel,
                                                      uint  dwFlags,
                                                      string  bstrUrlContext,
                                                      string  bstrUrl)
    {
    }

    public virtual void Handle_Browser_WindowStateChanged(uint dwWindowStateFlags, 
        uint  dwValidFlagsMask )
    {
    }

    /// <summary>
    /// Forwarders like this one keep the COM event signature and only call the matching virtual
    /// hook, so subclasses never subscribe to browser events themselves.
    /// </summary>
    private void m_WebBrowser_WindowStateChanged(uint  dwWindowStateFlags, uint  dwValidFlagsMask )
    {
      Handle_Browser_WindowStateChanged (dwWindowStateFlags, dwValidFlagsMask);
    }

    private void m_WebBrowser_NewWindow3(ref object  ppDisp,
                                              ref bool  Cancel,
                                              uint  dwFlags,
                                              string bstrUrlContext, 
                                              string bstrUrl)				
    {
      Handle_Browser_NewWindow3(ref ppDisp, ref Cancel, dwFlags, bstrUrlContext, bstrUrl);
    }


    /// <summary>
    /// Returns the current document of the attached browser; before SetSite has attached one, the
    /// result is the boxed integer 0, not null.
    /// </summary>
    public object  GetCurrentBrowserDoc()
    {
      if (m_WebBrowser == null)
      {
        return 0;
      }

      return m_WebBrowser.Document;			
    }

    /// <summary>
    /// This method and the navigation helpers that follow dereference m_WebBrowser directly, so
    /// SetSite must have attached a browser first or they throw NullReferenceException.
    /// </summary>
    public string  GetLocationURL()
    {
      return m_WebBrowser.LocationURL;		
    }

    public string GetLocationName()
    {
      return m_WebBrowser.LocationName;		
    }

    public void RefreshBrowser()
    {
      m_WebBrowser.Refresh();
    }

    public void BrowseBack()
    {
      m_WebBrowser.GoBack();
    }

    public void BrowseForward()
    {
      m_WebBrowser.GoForward();
    }		

    /// <summary>
    /// Casts the browser's ReadyState number onto DOCREADYSTATE, so a value of 4 reads as
    /// READYSTATE_COMPLETE.
    /// </summary>
    public DOCREADYSTATE GetBrowserReadyState()
    {
      return (DOCREADYSTATE)m_WebBrowser.ReadyState;
    }

    /// <summary>
    /// Passes all five arguments by reference straight to Navigate2; callers supply Type.Missing
    /// for any argument they leave out.
    /// </summary>
    public void Navigate(ref object URL, 
                             ref object Flags, 
                             ref object TargetFrameName, 
                             ref object PostData, 
                             ref object Headers)
    {
      m_WebBrowser.Navigate2(ref URL,
        ref Flags,
        ref TargetFrameName, 
        ref PostData,
        ref Headers);
    }

    /// <summary>
    /// Navigates the current browser to strURL and fills every other Navigate2 argument with
    /// Type.Missing, so they are sent as omitted optional arguments.
    /// </summary>
    public void Navigate(  object  strURL )
    {
      object targetFrameName = Type.Missing;
      object postData = Type.Missing;
      object headers = Type.Missing;
      object flags = Type.Missing;

      m_WebBrowser.Navigate2(ref strURL,ref flags,ref targetFrameName, 
        ref postData,ref headers);
    }

    public void NavigateInNewTab( object  strURL, bool  background)
    {
      object flags = Type.Missing;
      object targetFrameName = Type.Missing;
      object postData = Type.Missing;
      object headers = Type.Missing;

      // Only the flags argument differs from Navigate: true picks navOpenInBackgroundTab (0x1000)
      // and false picks navOpenInNewTab (0x0800).
      flags = background ? BrowserNavConstants.navOpenInBackgroundTab :
        BrowserNavConstants.navOpenInNewTab;

      m_WebBrowser.Navigate2(ref strURL,ref flags,ref targetFrameName, 
        ref postData,ref headers);        
    }

    /// <summary>
    /// Shows or hides the browser bar identified by clsid through ShowBrowserBar. It does nothing
    /// when there is no browser, and it swallows any exception from the call, so the caller never
    /// learns of a failure.
    /// </summary>
    public void ShowBrowser (object clsid, bool fShow)
    {
      try
      {
        if (m_WebBrowser != null)
        {
          object showObj = fShow;
          object size    = System.Type.Missing;
          m_WebBrowser.ShowBrowserBar(ref clsid, 
            ref showObj,
            ref size);
        }
      }
      catch (Exception)
      {      
      }
    } 
    
    /// <summary>
    /// Sets the default band geometry and state before the host calls SetSite or GetBandInfo;
    /// m_ParHwnd starts at zero, which keeps FlashParentWindow from flashing anything.
    /// </summary>
    public DORROVIKExplorerBar():base()
    {
      m_ObjSite   = null;
      m_WebBrowser = null;
      m_strTitle = "";
      m_dwBandId = 0;
      m_bFocus = false;
      m_ParHwnd = System.IntPtr.Zero;

      // Defaults reported through GetBandInfo: minimum size 10 by 10, maximum -1 by -1, and a
      // resize step of 1 by 1.
      m_nPtMinSize = new Point(10,10);
      m_nPtMaxSize = new Point(-1, -1);
      m_nPtIntegral = new Point(1, 1);
      m_nPtActual = new Point(10, 10);

      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.Name = "DORROVIKExplorerBar";
    }

    [Browsable(true)]
    public Point EBMinSize
    {
      get
      {
        return m_nPtMinSize;
      }
      set
      {
        m_nPtMinSize = value;
      }
    }

    [Browsable(true)]
    public Point EBMaxSize
    {
      get
      {
        return m_nPtMaxSize;
      }
      set
      {
        m_nPtMaxSize = value;
      }
    }

    [Browsable(true)]
    public Point EBIntegral
    {
      get
      {
        return m_nPtIntegral;
      }
      set
      {
        m_nPtIntegral = value;
      }
    }

    [Browsable(true)]
    public Point EBActual
    {
      get
      {
        return m_nPtActual;
      }
      set
      {
        m_nPtActual = value;
      }
    }

    [Browsable(true)]
    public string Title
    {
      get
      {
        return m_strTitle;
      }
      set
      {
        m_strTitle = value;
      }
    }

    /// <summary>
    /// Holds the id the host passes to GetBandInfo; each GetBandInfo call overwrites any value set
    /// here.
    /// </summary>
    [Browsable(true)]
    public uint BandID
    {
      get
      {
        return m_dwBandId;
      }
      set
      {
        m_dwBandId = value;
      }
    }

	/// <summary>
	/// Returns m_ParHwnd through the out parameter; the value is zero unless something has set it.
	/// </summary>
	public void GetParentWindow(out IntPtr pHwnd)
    {
      pHwnd = m_ParHwnd;
    }


    // IOleWindow
    public virtual void GetWindow(out IntPtr pHwnd)
    {
      // Hands the host this control's own window handle; reading Handle creates the window if it
      // does not exist yet.
      pHwnd = this.Handle;
    }
    public virtual void ContextSensitiveHelp(bool fEnterMode)
    {
    }

    // IDockingWIndow
    public virtual void ShowDW(bool fShow)
    {
      // Maps the host's show request onto the WinForms visibility of the control.
      if (fShow)
      {
        Show();
      }
      else
      {
        Hide();
      }
    }
    /// <summary>
    /// Disposes the control when the host closes the band, so the instance must not be used
    /// afterwards.
    /// </summary>
    public virtual void CloseDW(uint dwReserved)
    {
      Dispose(true);      
    }

    public virtual void ResizeBorderDW(
      nint prcBorder, object punkToolbarSite, bool fReserved)
    {
    }    

    // IDeskBand
    public virtual void GetBandInfo(
      [In] uint dwBandID, [In] uint dwViewMode, ref DESKBANDINFO pdbi)
    {
      // Records the id and view mode the host passes, then fills only the DESKBANDINFO fields
      // whose BP_ bits are set in dwMask. For example, a mask of 0x0049 (MINSIZE, ACTUAL, BKCOLOR)
      // gets ptMinSize and ptActual filled and comes back as 0x0009.
      m_dwBandId = dwBandID;
      m_dwViewMode = dwViewMode;

      if ((pdbi.dwMask & (uint)BandProp.BP_MINSIZE) > 0)
      {
        pdbi.ptMinSize = m_nPtMinSize;          
      }

      if ((pdbi.dwMask & (uint)BandProp.BP_MAXSIZE) > 0)
      {
        pdbi.ptMaxSize = m_nPtMaxSize;
      }

      if ((pdbi.dwMask & (uint)BandProp.BP_INTEGRAL) > 0)
      {
        pdbi.ptIntegral = m_nPtIntegral;
      }

      // The actual size comes from the control's current Size, with width as X and height as Y.
      if ((pdbi.dwMask & (uint)BandProp.BP_ACTUAL) > 0)
      {
        pdbi.ptActual.X = Size.Width;
        pdbi.ptActual.Y = Size.Height;
      }

      // The title is copied whatever the mask says, and it is marshalled into a fixed
      // 255-character buffer.
      pdbi.wszTitle = this.Title;

      if ((pdbi.dwMask & (uint)BandProp.BP_MODEFLAGS) > 0)
      {
        // Whenever mode flags are requested, the band reports variable height and no other flag.
        pdbi.dwModeFlags = (uint)(BandModeFlag.BMF_VARIABLEHEIGHT);
      }

      if ((pdbi.dwMask & (uint)BandProp.BP_BKCOLOR) > 0)
      {
        // No background colour is supplied, so the BKCOLOR bit is cleared from the mask and
        // crBkgnd is left unset.
        pdbi.dwMask = pdbi.dwMask & ~((uint)BandProp.BP_BKCOLOR);
      }
    }

    /// <summary>
    /// Called from SetSite whenever the site is non-null, after the browser lookup, whether or not
    /// that lookup succeeded.
    /// </summary>
    public virtual void RegisterCustomControls()
    {
    }

    // IObjectWithSite
    public virtual void SetSite(object pUnkSite)
    {
      // Releases the COM reference to any earlier site before replacing it; m_ObjSite keeps the
      // new site only if it implements IInputObjectSite, and otherwise becomes null.
      if (m_ObjSite != null && Marshal.IsComObject(m_ObjSite))
      {
        Marshal.ReleaseComObject(m_ObjSite);
      }
        
      m_ObjSite = pUnkSite as IInputObjectSite;    

        Shell_IServiceProvider pServiceProvider = null;

      try
      {
        //get the IServiceProvide 
        pServiceProvider = m_ObjSite as  Shell_IServiceProvider;
           
        // The service provider is taken from m_ObjSite, so a site that is not an IInputObjectSite
        // leads to no browser lookup at all.
        if (pServiceProvider != null)
        {
          object ppvObject;

          // Asks the site for the browser; a COMException from this call or from the wrapping
          // below is caught and ignored, and in that case the browser is neither wired up nor
          // passed to DoMiscActivity.
          pServiceProvider.QueryService(ref IID_IWebBrowserApp,
            ref IID_IWebBrowser2, out ppvObject);
          if (ppvObject != null)
          {
            // Uses the object directly if it already is a WebBrowserClass, and otherwise builds a
            // runtime-callable wrapper of that type around it.
            m_WebBrowser = ppvObject as WebBrowserClass ?? (WebBrowserClass)Marshal.CreateWrapperOfType(
              ppvObject, typeof(WebBrowserClass));
            // Events are attached before DoMiscActivity runs, so that hook sees a fully wired
            // browser.
            Init_BrowserEvents();

            DoMiscActivity();
          } //end if ppvObject!=null
        } //end if pServiceProvider != null
      } // end try
      catch (System.Runtime.InteropServices.COMException)
      {
      } //end catch

      // The registration hooks run after the browser lookup; a null site, which the host passes
      // when detaching, goes to UnRegister instead.
      if (pUnkSite != null)
      {
        RegisterCustomControls();
      }
      else
      {
        UnRegister();
      }
    } 
     
    /// <summary>
    /// Returns the stored site whatever interface riid asks for, or null before a site has been
    /// set.
    /// </summary>
    public virtual void GetSite(ref Guid riid, out object ppvSite)
    {
      ppvSite = m_ObjSite;
    }

    // IInputObject

    public virtual void UIActivateIO(int fActivate, ref MSG lpMsg)
    {
      // Only activation moves WinForms focus to the control; a zero fActivate is ignored.
      if (fActivate != 0)
      {
        this.Focus();
      }
    }

    /// <summary>
    /// Reports S_OK when the control itself, any child control, or an override of
    /// FChildControlsInFocus holds focus, and S_FALSE only when all three checks fail.
    /// </summary>
    public virtual int HasFocusIO()
    {
      if (this.Focused == false &&
        this.ContainsFocus == false && FChildControlsInFocus() == false)
      {
        return (int)HResults.S_FALSE;
      }
      else
      {
        return (int)HResults.S_OK;
      }
    }

    private void MSRADTExplrBar_Click(object sender, System.EventArgs e)
    {
      FocusChange(true);
    }

    private void MSRADTExplrBar_MouseDown(object sender, 
      MouseEventArgs e)
    {
      FocusChange(true);
    }

    /// <summary>
    /// Override hook that TranslateAcceleratorIO consults first; returning true marks the key as
    /// handled (S_OK) before any other check runs.
    /// </summary>
    public virtual bool PreProcessMessages(ref MSG lpMsg)
    {
      return false;
    }

    /// <summary>
    /// Decides whether the band consumes a key message: S_OK means handled, and S_FALSE lets the
    /// browser handle it. Within the key range, only WM_KEYDOWN is examined.
    /// </summary>
    public virtual int TranslateAcceleratorIO(ref MSG lpMsg)
    {
      if (this.PreProcessMessages(ref lpMsg) == true)
      {
        return (int)HResults.S_OK;
      }

      if ( lpMsg.message >= WM_KEYDOWN && lpMsg.message <= WM_KEYLAST )
      {
          if ( lpMsg.message == WM_KEYDOWN)
        {
                    // Backspace is resent to the target window as WM_CHAR; a SendMessage result of
                    // 1 counts as handled, and any other result falls through to the checks below.
                    if ( lpMsg.wParam == (uint) (Keys.Back) )
                    {
            // Let WebBrwoser handle the key            
            int ret = SendMessage(lpMsg.hwnd, WM_CHAR, (uint)Keys.Back, lpMsg.lParam);
            if (ret == 1)
            {
              return (int)HResults.S_OK;
            }
            else
            {
                            int err = Marshal.GetHRForLastWin32Error();
            }	 
          }

          // Let WebBrwoser handle the key            
          if ( lpMsg.wParam == (uint) (Keys.Left) || lpMsg.wParam == (uint) (Keys.Right) ||
                        lpMsg.wParam == (uint) (Keys.Home) || lpMsg.wParam == (uint) (Keys.End) ||
                        lpMsg.wParam == (uint) (Keys.Delete)
                        )
          {
            // Left, Right, Home, End and Delete are resent to the target window as the same
            // WM_KEYDOWN, and count as handled only when it returns 1.
            int ret = SendMessage(lpMsg.hwnd, WM_KEYDOWN, lpMsg.wParam, lpMsg.lParam);
            if (ret == 1)
            {
                            return (int)HResults.S_OK;
            }
          }


                    if ( lpMsg.wParam == (uint) (Keys.Tab) )
          {
            // Tab moves among tab-stop controls, nested ones included, without wrapping. It moves
            // forward unless Shift alone is held, so Ctrl+Shift+Tab still moves forward. At the
            // last control the move fails, and S_FALSE passes the key on.
            bool fSuccess = this.SelectNextControl(this.ActiveControl,
              Control.ModifierKeys != Keys.Shift, true, true, false);

            if (fSuccess == true)
            {
              return (int)HResults.S_OK;
            }
            else
            {
              // Do not translate the message
              // So that IE can handle keys like Control key
              return (int) HResults.S_FALSE;
            } 
          }
        }
      }
    
      return (int)HResults.S_FALSE;  // Returning S_FALSE lets the browser handle the event
    }

    /// <summary>
    /// Runs method on the control's UI thread. From another thread it queues a thread-pool item
    /// that blocks in Invoke until the UI thread has run the method; on that path a null method is
    /// skipped and any exception is swallowed. On the UI thread the method runs inline, and any
    /// exception propagates, including the one a null method causes.
    /// </summary>
    protected void InvokeAsync( VoidDelagate method )
    {
      if (InvokeRequired)
      {
        ThreadPool.QueueUserWorkItem
            (new WaitCallback(delegate(Object state)
        {
          try
          {
              this.Invoke((MethodInvoker) delegate()
              {
              try
              {
                                if (method != null)
                                  method();
              }
              catch(Exception) 
              {
              }
            }); // Invoke
          }
                    catch (Exception) 
                    {
                    }
        }));
      }
      else
      {
        try
        {
          method();
        }
        catch(Exception) 
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Override hook that lets HasFocusIO count focus held elsewhere; the base version returns
    /// false.
    /// </summary>
    protected virtual bool FChildControlsInFocus()
    {
      return false;
    }

    /// <summary>
    /// Records the new focus state and tells the site through OnFocusChangeIS, passing 1 or 0;
    /// without a site the call does nothing, not even updating m_bFocus.
    /// </summary>
    protected void FocusChange(bool fFocus)
    {
      if (m_ObjSite == null)
      {
        return;
      }
      m_bFocus = fFocus;
      if (m_ObjSite != null)
      {
        m_ObjSite.OnFocusChangeIS(this, fFocus ? 1 : 0);
      }
    }

    /// <summary>
    /// Base handling runs before the site is notified, here and in OnLostFocus.
    /// </summary>
    protected override void OnGotFocus(EventArgs e)
    {
      // Notify the appropriate object
      base.OnGotFocus (e);

      FocusChange(true);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      // Notify the appropriate object
      base.OnLostFocus (e);

      FocusChange(false);
    }

    /// <summary>
    /// Turns mouse activation, and the focus notifications carried in WM_COMMAND, into FocusChange
    /// calls, and sends every other message to HandleUserDefinedEvents. Every message then goes on
    /// to base.WndProc.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name="FullTrust")]
    protected override void WndProc(ref Message m)
    {
      switch (m.Msg)
      {
        case WM_MOUSEACTIVATE:
        {
          FocusChange(true);
        }
        break;
        case WM_COMMAND:
        {
            // The high word of wParam is the notification code: for wParam 0x01000005 it is
            // 0x0100, which reports focus gained, while 0x0200 reports focus lost and any other
            // code changes nothing.
            uint wParam_hiword =
                        (uint) (((int) m.WParam >> 16) & 0xFFFF);
          if (wParam_hiword == 0x100)
          {
            FocusChange(true);
          }
          else if (wParam_hiword == 0x200)
          {
            FocusChange(false);
          }
          break;
        }
        default:
            HandleUserDefinedEvents(m);
        break;
      }//end switch
      
      
      base.WndProc (ref m);
    }


    // Called when the band gets Plugged into Explorer
    [ComRegisterFunction]
    public static void RegisterSideBar(Type t)
    {            
      // Get the ExplorerBar id
      String clsid = t.GUID.ToString("B");
      
      // Runs when the assembly is registered for COM and reads the first
      // DORROVIKExplorerBarAttribute on the type. Without one, the title and help text default to
      // the type name and the style to Vertical; an attribute field left null keeps its default.
      // An attribute built with the parameterless constructor has Style 0, so none of the blocks
      // below write anything.
      DORROVIKExplorerBarAttribute[] attr =
          (DORROVIKExplorerBarAttribute[])t.GetCustomAttributes(
          typeof(DORROVIKExplorerBarAttribute), false);

      string title = t.Name; 
      string helptext = t.Name;
      ExplorerBarStyle style = ExplorerBarStyle.Vertical;
      if(attr.Length > 0) 
      {      
        if (attr[0].Name != null) 
        {
          title = attr[0].Name;
        }

        if (attr[0].HelpText != null) 
        {
          helptext = attr[0].HelpText;
        }
        style = attr[0].Style;
      }

      // For IE toolbars
      if ((style & ExplorerBarStyle.ExplorerToolbar) != 0)
      {
        // Each style bit is tested on its own, so a combined style writes every matching set of
        // keys. The toolbar branch creates the CLSID key with its name, menu text, help text and a
        // category, and lists the CLSID under the Internet Explorer Toolbar key in HKLM.
        Console.WriteLine("IE Toolbar:" + clsid);
        Console.WriteLine(title);
      
        //create the CLSID\{your GUID here} key
        RegistryKey key = Registry.ClassesRoot.CreateSubKey("CLSID\\" + clsid);
        RegistryKey cat = key.CreateSubKey("Implemented Categories");
        key.SetValue(null, title);
        key.SetValue("MenuText", title);
        key.SetValue("HelpText", helptext);
        cat.CreateSubKey("{00021492-0000-0000-C000-000000000046}");
        
        RegistryKey ieExplorerBarKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Toolbar");
        ieExplorerBarKey.SetValue(clsid, title);
      }
      
      // For Horizontal explorer bars
      if ((style & ExplorerBarStyle.Horizontal) != 0)
      {        
        // The horizontal branch marks the CLSID with its own category, names it, and adds it to
        // the approved shell extensions; OpenSubKey does not create that key, so it must already
        // exist.
        RegistryKey key = Registry.ClassesRoot.CreateSubKey(
            "CLSID\\" + clsid);
        RegistryKey cat = key.CreateSubKey("Implemented Categories");
        Console.WriteLine( "Horizontal explorer sidebar:" + clsid);
        Console.WriteLine(title);

        // Registers it as a sidebar control
        cat.CreateSubKey( "{00021494-0000-0000-C000-000000000046}");
        
        // Name as showing in Sidebar ...
        key.SetValue(null, title);
        RegistryKey approved = Registry.LocalMachine.OpenSubKey(
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved\", true);
        approved.SetValue( clsid, title);

        // Close the RegistryKey as soon as possible
        approved.Close();

        // Both bar branches add an Instance subkey that names a fixed host CLSID, and an
        // InitPropertyBag whose Url is empty.
        RegistryKey instance = key.CreateSubKey("Instance");
        instance.SetValue("CLSID", "{4D5C8C2A-D075-11d0-B416-00C04FB90376}");       
        RegistryKey bag = instance.CreateSubKey("InitPropertyBag");
        bag.SetValue("Url", "");    // We should never load an URL for our Sidebar

        // Close the RegistryKey as soon as possible
        bag.Close();

        instance.Close();	

        // IE caches this to optimize the shellbrowser.
        // Get rid of that so that we will show up in the list of available
        // explorer bar
        RegistryKey enumkey =
            Registry.CurrentUser.CreateSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\Discardable\" +
                    @"PostSetup\Component Categories");
        // Deletes the cached Enum subkey for the category just written under HKCU; passing false
        // to DeleteSubKey makes a missing key no error.
        if (enumkey != null)
        {
          foreach (string catid in new string[] { "{00021494-0000-0000-C000-000000000046}"})
          {
            string componentCategoriesPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Discardable\" +
                                               @"PostSetup\Component Categories";

            string categoryEnumPath = componentCategoriesPath + "\\" + catid + "\\Enum";
            Registry.CurrentUser.DeleteSubKey(categoryEnumPath, false);
          }
        }
      }      

      // For explorer bars or toolbars
      if ((style & ExplorerBarStyle.Vertical) != 0)
      {
        // The vertical branch repeats the horizontal steps with a different category GUID.
        RegistryKey key = Registry.ClassesRoot.CreateSubKey(
            "CLSID\\" + clsid);
        RegistryKey cat = key.CreateSubKey("Implemented Categories");
        Console.WriteLine( "Vertical explorer sidebar:" + clsid);
        Console.WriteLine(title);

        // Registers it as a vertical bar or horizontal sidebar bar
        if ((style & ExplorerBarStyle.Vertical) != 0)
        {
          cat.CreateSubKey(
              "{00021493-0000-0000-C000-000000000046}");
        }
        
        // Name as showing in Sidebar ...
        key.SetValue(null, title);
        RegistryKey approved = Registry.LocalMachine.OpenSubKey(
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved\", true);
        approved.SetValue( clsid, title);
        approved.Close();

        RegistryKey instance = key.CreateSubKey("Instance");
        instance.SetValue("CLSID", "{4D5C8C2A-D075-11d0-B416-00C04FB90376}");       
        RegistryKey bag = instance.CreateSubKey("InitPropertyBag");
        bag.SetValue("Url", "");    // We should never load an URL for our Sidebar
        bag.Close();
        
        instance.Close();	

        // IE caches this to optimize the shellbrowser.
        // Get rid of that so that we will show up in the list of available
        // explorer bar
        RegistryKey enumkey =
            Registry.CurrentUser.CreateSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\Discardable\" +
                    @"PostSetup\Component Categories");
        if (enumkey != null)
        {
          foreach (string catid in new string[] {
            "{00021493-0000-0000-C000-000000000046}"})
          {
            string componentCategoriesPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Discardable\" +
                                               @"PostSetup\Component Categories";

            string categoryEnumPath = componentCategoriesPath + "\\" + catid + "\\Enum";
            Registry.CurrentUser.DeleteSubKey(categoryEnumPath, false);
          }
        }
        
        //
        // Register it as a "Web browser" so that the "Web,Search,Favorites,
        // History, Folders" buttons are added in.
        // Also useful for ability to come down below the Link Bar.
        //
        if (style == ExplorerBarStyle.Vertical)
        {
          // Runs only when the style is exactly Vertical, with no other bit set. For each of the
          // two layout values that exists, the 16 GUID bytes of the type overwrite bytes 532
          // through 547 of the stored binary, which is then written back. The stored value needs
          // at least 548 bytes, or Array.Copy throws.
          RegistryKey bkey = Registry.CurrentUser.CreateSubKey(
              @"Software\Microsoft\Internet Explorer" + 
              @"\Toolbar\WebBrowser");
          if (bkey != null)
          {
            foreach (string tblayout
                in new string[] {"ITBarLayout","ITBar7Layout"})
            {
              byte[] barinfo = (byte[]) bkey.GetValue(tblayout);
              if (barinfo != null)
              {
                byte[] guidBytes = t.GUID.ToByteArray();
                Array.Copy(guidBytes,0,barinfo,532,guidBytes.Length);
                bkey.SetValue(tblayout,barinfo);
              }
            }
          }
          
        }
      }
    }
    
    /// <summary>
    /// Runs when the assembly is unregistered for COM; the style comes from the attribute only when
    /// exactly one is present, and defaults to Vertical otherwise.
    /// </summary>
    [ComUnregisterFunction]
    public static void UnRegisterSideBar(Type t)
    {
      // Get the ExplorerBar id
      String clsid = t.GUID.ToString("B");

      DORROVIKExplorerBarAttribute[] attr =
        (DORROVIKExplorerBarAttribute[])t.GetCustomAttributes(typeof(DORROVIKExplorerBarAttribute), false);

      string title = t.Name;

      ExplorerBarStyle style = ExplorerBarStyle.Vertical;
      if (attr.Length == 1)
      {
        style = attr[0].Style;
      }
      
      // for toolbars
      if ((style & ExplorerBarStyle.ExplorerToolbar) != 0)
      {
        RegistryKey ieExplorerBarKey =
          Registry.LocalMachine.CreateSubKey(
            @"SOFTWARE\Microsoft\Internet Explorer\Toolbar");

        // Removes the toolbar value; passing false makes a missing value no error.
        ieExplorerBarKey.DeleteValue(clsid, false);

      }
      
      // for sidebar bars
      RegistryKey clsidKey = Registry.ClassesRoot.CreateSubKey("CLSID");
      // Whatever the style, an existing CLSID key is closed, then removed with its whole subtree,
      // and the CLSID's value in the approved list is deleted. If the CLSID key is absent, nothing
      // further is removed.
      RegistryKey key = clsidKey.OpenSubKey(clsid);
      if (key != null)
      {        
        // Close the RegistryKey as soon as possible
        key.Close();

        clsidKey.DeleteSubKeyTree(clsid);
        RegistryKey approved =
            Registry.LocalMachine.CreateSubKey(
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved\");        
        // Toolbars have no Approved entry, so a missing one is ignored.
        approved.DeleteValue(clsid, false);
      }
    }

    // If the user tells us to connect up, then we attached to receive all the events that IE raises
    private void Init_BrowserEvents()
    {
      // Subscribes each forwarded browser event to its private handler. Every call adds the
      // handlers again; SetSite calls this once for each browser it wraps.
      m_WebBrowser.BeforeNavigate2 += m_WebBrowser_BeforeNavigate2;
      m_WebBrowser.NavigateComplete2 += m_WebBrowser_NavigateComplete2;
      m_WebBrowser.DocumentComplete += m_WebBrowser_DocumentComplete;
      m_WebBrowser.TitleChange += m_WebBrowser_TitleChange;
      m_WebBrowser.NewWindow2 += m_WebBrowser_NewWindow2;
      m_WebBrowser.NewWindow3 += m_WebBrowser_NewWindow3;
      m_WebBrowser.WindowStateChanged += m_WebBrowser_WindowStateChanged;
      m_WebBrowser.WindowActivate += m_WebBrowser_WindowActivate;
      m_WebBrowser.WindowMove += m_WebBrowser_WindowMove;
      m_WebBrowser.WindowResize += m_WebBrowser_WindowResize;
      m_WebBrowser.WindowClosing += m_WebBrowser_WindowClosing;
      m_WebBrowser.WindowSetHeight += m_WebBrowser_WindowSetHeight;
      m_WebBrowser.WindowSetWidth += m_WebBrowser_WindowSetWidth;
      m_WebBrowser.WindowSetLeft += m_WebBrowser_WindowSetLeft;
      m_WebBrowser.WindowSetTop += m_WebBrowser_WindowSetTop;
      m_WebBrowser.OnQuit += m_WebBrowser_OnQuit;
      m_WebBrowser.OnVisible += m_WebBrowser_OnVisible;
    }

    private void m_WebBrowser_BeforeNavigate2(object pDisp, ref object URL,
      ref object Flags, ref object TargetFrameName,
      ref object PostData, ref object Headers, ref bool Cancel)
    {
      Handle_Browser_BeforeNavigate2(pDisp, ref URL,
        ref Flags, ref TargetFrameName,
        ref PostData, ref Headers, ref Cancel);
    }

    private void m_WebBrowser_TitleChange(string Text)
    {
      Handle_Browser_TitleChange(Text);
    }

    private void m_WebBrowser_DocumentComplete(object pDisp, ref object URL)
    {
      Handle_Browser_DocumentComplete(pDisp, ref URL);

    }

    private void m_WebBrowser_NewWindow2(ref object ppDisp, ref bool Cancel)
    {
      Handle_Browser_NewWindow2(ref ppDisp, ref Cancel);
    }

    private void m_WebBrowser_WindowActivate()
    {
      Handle_Browser_WindowActivate();
    }

    private void m_WebBrowser_WindowClosing(bool IsChildWindow, ref bool Cancel)
    {
      Handle_Browser_WindowClosing(IsChildWindow, ref Cancel);
    }

    private void m_WebBrowser_WindowMove()
    {
      Handle_Browser_WindowMove();
    }

    private void m_WebBrowser_WindowResize()
    {
      Handle_Browser_WindowResize();
    }

    /// <summary>
    /// The WindowSet* size and position events are forwarded to hooks whose names drop the Set.
    /// </summary>
    private void m_WebBrowser_WindowSetHeight(int Height)
    {
      Handle_Browser_WindowHeight(Height);
    }

    private void m_WebBrowser_WindowSetWidth(int Width)
    {
      Handle_Browser_WindowWidth(Width);
    }

    private void m_WebBrowser_WindowSetLeft(int Left)
    {
      Handle_Browser_WindowLeft(Left);
    }

    private void m_WebBrowser_WindowSetTop(int Top)
    {
      Handle_Browser_WindowTop(Top);
    }

    private void m_WebBrowser_OnQuit()
    {
      Handle_Browser_Quit();
    }

    private void m_WebBrowser_OnVisible(bool Visible)
    {
      Handle_Browser_Visible(Visible);
    }

    private void m_WebBrowser_NavigateComplete2(object pDisp,
      ref object URL)
    {
      Handle_Browser_NavigateComplete(pDisp, ref URL);
    }

    #region Data Member

    /// <summary>
    /// Site given by SetSite and used for focus reports and for the browser lookup; it is null
    /// before SetSite is called or when the site lacks IInputObjectSite.
    /// </summary>
    protected IInputObjectSite m_ObjSite;
    protected string           m_strTitle;
    
    // the object that wraps/hosts the Browser window
    protected WebBrowserClass  m_WebBrowser;

    /// <summary>
    /// m_bFocus holds the last value FocusChange reported; m_dwViewMode and m_dwBandId hold what
    /// GetBandInfo last received.
    /// </summary>
    bool m_bFocus;
    uint m_dwViewMode;
    uint m_dwBandId;
    nint m_ParHwnd;

    // Sidebar size
    Point m_nPtMinSize, m_nPtMaxSize, m_nPtIntegral, m_nPtActual;

    #endregion
  }

  /// <summary>
  /// Bits of DESKBANDINFO.dwMask that GetBandInfo tests to decide which fields to fill.
  /// </summary>
  [Flags]
  public enum BandProp : uint
  {
    BP_MINSIZE                  = 0x0001,
    BP_MAXSIZE                  = 0x0002,
    BP_INTEGRAL                 = 0x0004,
    BP_ACTUAL                   = 0x0008,
    BP_TITLE                    = 0x0010,
    BP_MODEFLAGS                = 0x0020,
    BP_BKCOLOR                  = 0x0040        
  }

  /// <summary>
  /// Band mode flags; GetBandInfo reports BMF_VARIABLEHEIGHT and no other flag.
  /// </summary>
  [Flags]
  public enum BandModeFlag : uint
  {
    BMF_NORMAL                  = 0x0000,
    BMF_NORMALEX                = 0x0001,
    BMF_FIXEDBMP                = 0x0004,
    BMF_VARIABLEHEIGHT          = 0x0008,
    BMF_DEBOSSED                = 0x0020,
    BMF_BKCOLOR                 = 0x0040,
    BMF_USECHEVRON              = 0x0080,
    BMF_BREAK                   = 0x0100,
    BMF_ADDTOFRONT              = 0x0200,
    BMF_TOPALIGN                = 0x0400,
    BMF_NOGRIPPER               = 0x0800,
    BMF_ALWAYSGRIPPER           = 0x1000,
    BMF_NOMARGINS               = 0x2000
  }

  // Return value for GetReadyState
  [Flags]
  public enum DOCREADYSTATE
  {
    READYSTATE_UNINITIALIZED = 0,
    READYSTATE_LOADING       = 1,
    READYSTATE_LOADED        = 2,
    READYSTATE_INTERACTIVE   = 3,
    READYSTATE_COMPLETE      = 4
  }

  // flags returned from the QueryStatus call
  public enum IEWindowState : uint
  {
    OLECMDIDF_WINDOWSTATE_USERVISIBLE       = 0x00000001,
    OLECMDIDF_WINDOWSTATE_ENABLED           = 0x00000002,
    OLECMDIDF_WINDOWSTATE_USERVISIBLE_VALID = 0x00010000, 
    OLECMDIDF_WINDOWSTATE_ENABLED_VALID     = 0x00020000 
  }

  /// <summary>
  /// Navigate2 flag values; NavigateInNewTab passes one of the two tab flags.
  /// </summary>
  public enum BrowserNavConstants: int
  {
      navOpenInNewWindow = 0x1,
      navNoHistory = 0x2,
      navNoReadFromCache = 0x4,
      navNoWriteToCache = 0x8,
      navAllowAutosearch = 0x10,
      navBrowserBar = 0x20,
      navHyperlink = 0x40,
      navEnforceRestricted = 0x80,
      navNewWindowsManaged = 0x0100,
      navUntrustedForDownload = 0x0200,
      navTrustedForActiveX = 0x0400,
      navOpenInNewTab = 0x0800,
      navOpenInBackgroundTab = 0x1000,
      navKeepWordWheelText = 0x2000
  };

#pragma warning disable SYSLIB1096 // Convert to 'GeneratedComInterface'
  /// <summary>
  /// Sequential Unicode layout, so that this structure matches the host's field by field when
  /// GetBandInfo receives it by reference.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
  public struct DESKBANDINFO
  { 
    public uint dwMask;        
    public Point ptMinSize;        
    public Point ptMaxSize;        
    public Point ptIntegral;        
    public Point ptActual;   
      
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
    public string wszTitle;  
      
    public uint dwModeFlags; 
    public int crBkgnd;
  }
  
  /// <summary>
  /// COM interop interfaces do not inherit vtables, so the IOleWindow and IDockingWindow methods
  /// are declared again, in order, before GetBandInfo; reordering these members would shift every
  /// slot the host calls.
  /// </summary>
  [ComImport, Guid("EB0FE172-1A3A-11D0-89B3-00A0C90A90AC"), 
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDeskBand
  {
      // IOleWindow
    void GetWindow(out IntPtr pHwnd);
      void ContextSensitiveHelp([In] bool fEnterMode);
      
      // IDockingWindow
      void ShowDW([In] bool fShow);        
      void CloseDW([In] uint dwReserved);        
      void ResizeBorderDW(
          IntPtr prcBorder, 
          [In, MarshalAs(UnmanagedType.IUnknown)] 
          object punkToolbarSite, 
          [In] bool fReserved);
      
     // IDeskBand
     void GetBandInfo(
          [In] uint dwBandID, 
          [In] uint dwViewMode, 
          ref DESKBANDINFO pdbi);
  }
  
  /// <summary>
  /// The same vtable rule applies here: the two IOleWindow methods come first, followed by the
  /// docking methods.
  /// </summary>
  [ComImport,Guid("012dd920-7b26-11d0-8ca9-00a0c92dbfe8"), 
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDockingWindow
  {
      //IOleWindow
      void GetWindow(out IntPtr pHwnd);
      
      void ContextSensitiveHelp([In] bool fEnterMode);
      
      // IDockingWindow
      void ShowDW([In] bool fShow);
      
      void CloseDW([In] uint dwReserved);
      
      void ResizeBorderDW(
          IntPtr prcBorder, 
          [In, MarshalAs(UnmanagedType.IUnknown)] 
          object punkToolbarSite, 
          [In] bool fReserved);     
  }
#pragma warning restore SYSLIB1096
}
