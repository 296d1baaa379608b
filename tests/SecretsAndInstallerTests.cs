/*
 * Checks two helpers outside the sidebar: a user secret stored and read back by key, and the
 * installer's uninstall. During uninstall a timer answers its single prompt by closing the first
 * open form. The uninstall must delete a cached .htm page in the program's application data folder
 * and keep a file with another name, which the test deletes itself.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GalraVia;
using STInstallHelper;
using Xunit;

// The uninstall prompt is answered by closing the open form, so no other test's window may be open.
[Collection("Test collection for BrowserTests")]
public class SecretsAndInstallerTests
{
    [Fact]
    public void UserSecretComesBackThroughCryptorAndRegistry()
    {
        // A new GUID in the key keeps runs apart, and a key that was never written reads as "".
        string key = @"Software\STTests\Secret" + Guid.NewGuid().ToString("N");
        Trustee.SetUserSecret(key, "pa55 wörd");
        Assert.Equal("pa55 wörd", Trustee.GetUserSecret(key));
        Assert.Equal("", Trustee.GetUserSecret(key + "Never"));
    }

    [Fact]
    public void UninstallAnswersItsPromptAndRemovesOnlyCachedPages()
    {
        var appData = new StringBuilder(256);
        // SHGetFolderPath writes the folder's path into appData, whose capacity is 256.
        STInstaller.SHGetFolderPath(IntPtr.Zero, 0x1A | 0x8000, IntPtr.Zero, 0, appData);
        string dir = Path.Combine(appData.ToString(), STClient.Globals.kAppName);
        Directory.CreateDirectory(dir);
        string page = Path.Combine(dir, "split" + Guid.NewGuid().ToString("N") + ".htm");
        string other = Path.Combine(dir, "keep" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(page, "<html/>");
        File.WriteAllText(other, "keep");
        int prompts = 0;
        var timer = new Timer { Interval = 200 };
        // Each tick counts and closes at most one form, because of the break; exactly one prompt
        // is expected.
        timer.Tick += (s, e) => {
            foreach (Form f in Application.OpenForms) { prompts++; f.Close(); break; }
        };
        timer.Start();
        try {
            var installer = new STInstaller { Context = new InstallContext() };
            installer.Context.Parameters["AppDir"] = AppDomain.CurrentDomain.BaseDirectory;
            // The timer ticks on this thread, so it can close the prompt only while Uninstall runs
            // a message loop for it.
            installer.Uninstall(new Hashtable());
        } finally {
            timer.Dispose();
        }
        Assert.Equal(1, prompts);
        Assert.False(File.Exists(page));
        Assert.True(File.Exists(other));
        File.Delete(other);
    }
}
