// Stands in for Internet Explorer (iexplore.exe): opens a browser window on the URL given, and
// ends when the last of its windows closes.
using System;
using System.Windows.Forms;

namespace IExplore
{
    static class Program
    {
        private static int windows;
        // Mono's Application.MessageLoop turns false once any modal dialog's loop ends.
        private static bool running;

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Open(args.Length > 0 ? args[0] : "about:blank");
            running = true;
            Application.Run();
            // The process ends with its last window, whatever threads the add-ons left running.
            Environment.Exit(0);
        }

        internal static BrowserWindow Open(string url)
        {
            BrowserWindow window = new BrowserWindow(url);
            windows++;
            window.FormClosed += delegate
            {
                if (--windows == 0 && running)
                    Application.ExitThread();
            };
            window.Show();
            return window;
        }
    }
}
