/*
 * Contract for a user profile: settable id, email, nickname and picture, a read-only thumbnail and
 * display name, and an Updated event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace STClient
{
    public interface IUserInfo
    {
        event EventHandler Updated;
        int Id { get; set;}
        Image Image { get; set;}
        Image Thumbnail { get; }
        string EmailAddress { get; set;}
        string NickName { get; set;}
        string DisplayName { get; }
    }
}
