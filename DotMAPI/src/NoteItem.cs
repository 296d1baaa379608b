using System;

namespace DotMAPI
{
	/// <summary>
	/// Note item.
	/// </summary>
	public class NoteItem : Item
	{
		public NoteItem(Store store, IntPtr hItem)
			:base(store, hItem, ItemType.Note)
		{}

		public NoteColor Color
		{
			// The stored int is cast to the enum without a range check, so a value outside 0 to 4
			// comes back as an unnamed NoteColor.
			get { return (NoteColor) GetProperty(NoteProps.Color); }
			// The value is stored as int because the setter casts the enum before the write.
			set { SetProperty(NoteProps.Color, (int) value); }
		}

		/// <summary>
		/// Note height
		/// </summary>
		public int Height
		{
			// Height, Left, Top and Width are stored as ints, and a null result makes each
			// unboxing cast throw.
			get {return (int) GetProperty(NoteProps.Height);}
			set {SetProperty(NoteProps.Height, value);}
		}

		/// <summary>
		/// Note left
		/// </summary>
		public int Left
		{
			get {return (int) GetProperty(NoteProps.Left);}
			set {SetProperty(NoteProps.Left, value);}
		}

		/// <summary>
		/// Note top
		/// </summary>
		public int Top
		{
			get {return (int) GetProperty(NoteProps.Top);}
			set {SetProperty(NoteProps.Top, value);}
		}

		/// <summary>
		/// Note width
		/// </summary>
		public int Width
		{
			get {return (int) GetProperty(NoteProps.Width);}
			set {SetProperty(NoteProps.Width, value);}
		}
	}
}
