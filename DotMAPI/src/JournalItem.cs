/*
 * Journal-entry wrapper that CreateItemWrapper builds when a message class maps to
 * ItemType.Journal. It adds contact names, duration, start and end times and document flags, each
 * read from or written to the native item on access through the JournalProps ids.
 */
using System;

namespace DotMAPI
{
	public class JournalItem : ItemPlus
	{
		/// <summary>
		/// Fixes the type to Journal; the store and handle pass through ItemPlus to PropertyBag,
		/// which closes the handle on Dispose.
		/// </summary>
		public JournalItem(Store store, IntPtr hItem) : base(store, hItem, ItemType.Journal) {}

		/// <summary>
		/// Assigning null or an empty array deletes the property instead of writing it, as
		/// PropertyBag.SetProperty does.
		/// </summary>
		public string[] ContactNames
		{
			get { return (string[])GetProperty(JournalProps.ContactNames); }
			set { this.SetProperty(JournalProps.ContactNames, value); }
		}
		public int Duration
		{
			get { return (int)GetProperty(JournalProps.Duration); }
			set { this.SetProperty(JournalProps.Duration, value); }
		}
		public DateTime Start
		{
			get { return (DateTime)GetProperty(JournalProps.Start); }
			set { this.SetProperty(JournalProps.Start, value); }
		}
		public DateTime End
		{
			get { return (DateTime)GetProperty(JournalProps.End); }
			set { this.SetProperty(JournalProps.End, value); }
		}
		public bool DocPrinted
		{
			get { return (bool)GetProperty(JournalProps.DocPrinted); }
			set { this.SetProperty(JournalProps.DocPrinted, value); }
		}
		public bool DocSaved
		{
			get { return (bool)GetProperty(JournalProps.DocSaved); }
			set { this.SetProperty(JournalProps.DocSaved, value); }
		}
		public bool DocRouted
		{
			get { return (bool)GetProperty(JournalProps.DocRouted); }
			set { this.SetProperty(JournalProps.DocRouted, value); }
		}
		public bool DocPosted
		{
			get { return (bool)GetProperty(JournalProps.DocPosted); }
			set { this.SetProperty(JournalProps.DocPosted, value); }
		}
	}
}
