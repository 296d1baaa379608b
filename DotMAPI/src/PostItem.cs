/*
 * Exposes a post item's expiry time, sender details, sent time and HTML body as typed properties,
 * each mapping one property tag to the GetProperty and SetProperty calls.
 */
using System;
using System.Text;

namespace DotMAPI
{
	public class PostItem : ItemPlus
	{
		public PostItem(Store store, IntPtr hItem)
			: base(store, hItem, ItemType.Post)
		{
		}

		public DateTime ExpiryTime
		{
			// The cast throws if GetProperty does not return a boxed DateTime.
			get { return (DateTime)GetProperty(PostProps.ExpiryTime); }
			set { SetProperty(PostProps.ExpiryTime, value); }
		}

		public String HTMLBody
		{
			// The body is stored as UTF-8 bytes.
			get { return Encoding.UTF8.GetString((byte[])GetProperty(PostProps.HTMLBody)); }
			// A null value makes GetBytes throw before SetProperty is reached.
			set { SetProperty(PostProps.HTMLBody, Encoding.UTF8.GetBytes(value)); }
		}

		public String SenderEmailAddress
		{
			get { return (String)GetProperty(PostProps.SenderEmailAddress); }
			set { SetProperty(PostProps.SenderEmailAddress, value); }
		}

		public String SenderEmailType
		{
			get { return (String)GetProperty(PostProps.SenderEmailType); }
			set { SetProperty(PostProps.SenderEmailType, value); }
		}

		public String SenderName
		{
			get { return (String)GetProperty(PostProps.SenderName); }
			set { SetProperty(PostProps.SenderName, value); }
		}

		public DateTime SentOn
		{
			get { return ((DateTime)GetProperty(PostProps.SentOn)); }
			set { SetProperty(PostProps.SentOn, value); }
		}
	}
}
