/*
 * Internal contract for a handler that receives browser navigation and window events, window
 * messages, a miscellaneous-activity hook and unregistration. It has no COM attributes, so its
 * member order carries no layout meaning.
 */
namespace GalvoTor
{
    using System;
    using System.Windows.Forms;

    internal interface IMSRSidebarProperties
    {
        
        /// <summary>
        /// Cancel and the other ref arguments are passed by reference, so any value an implementer
        /// assigns is seen by the code that raised the event.
        /// </summary>
        void Handle_Browser_BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);

        void Handle_Browser_TitleChange(string Text);

        void Handle_Browser_DocumentComplete(object pDisp, ref object URL);

        void Handle_Browser_NewWindow2(ref object ppDisp, ref bool Cancel);

        void Handle_Browser_WindowActivate();

        void Handle_Browser_WindowClosing(bool IsChildWindow, ref bool Cancel);

        void Handle_Browser_WindowMove();

        void Handle_Browser_WindowResize();

        void Handle_Browser_WindowHeight(int Height);

        void Handle_Browser_WindowWidth(int Width);

        void Handle_Browser_WindowLeft(int Left);

        void Handle_Browser_WindowTop(int Top);

        void Handle_Browser_Quit();

        void Handle_Browser_Visible(bool fVisible);

        void Handle_Browser_NavigateComplete(object pDisp, ref object URL);

        void DoMiscActivity();

        void HandleUserDefinedEvents(Message m);

        void UnRegister();
    }
}
