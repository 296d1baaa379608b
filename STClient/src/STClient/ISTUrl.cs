/*
 * Contract for a URL item: numeric id, address, title, a bindable comment list and a CommentAdded
 * event.
 */
using System;
using System.ComponentModel;

namespace STClient
{
    public interface ISTUrl
    {
        event EventHandler CommentAdded;
        BindingList<ISTComment> Comments { get; }
        string Title { get; }
        string Url { get; }
        int UrlId { get; }
    }
}
