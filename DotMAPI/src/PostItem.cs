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
			get { return (DateTime)GetProperty(0x00150040u); }
			set { SetProperty(0x00150040u, value); }
		}

		public String HTMLBody
		{
			// The body is stored as UTF-8 bytes.
			get { return Encoding.UTF8.GetString((byte[])GetProperty(0x10130102u)); }
			set { SetProperty(0x10130102u, Encoding.UTF8.GetBytes(value)); }
		}

		public String SenderEmailAddress
		{
			get { return (String)GetProperty(0x0C1F001Eu); }
			set { SetProperty(0x0C1F001Eu, value); }
		}

		public String SenderEmailType
		{
			get { return (String)GetProperty(0x0C1E001Eu); }
			set { SetProperty(0x0C1E001Eu, value); }
		}

		public String SenderName
		{
			get { return (String)GetProperty(0x0C1A001Eu); }
			set { SetProperty(0x0C1A001Eu, value); }
		}

		public DateTime SentOn
		{
			get { return ((DateTime)GetProperty(PostProps.SentOn)); }
			set { SetProperty(PostProps.SentOn, value); }
		}
	}
}
