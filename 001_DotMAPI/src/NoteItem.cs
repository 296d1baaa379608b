using System;

namespace DotMAPI
{
	/// <summary>
	/// Color values
	/// </summary>
	public enum NoteColor
	{
		/// <summary>
		/// These values are written to the store as plain ints, so their numbers must stay as they
		/// are or notes already saved will read back as other colors.
		/// </summary>
		Blue	= 0,
		Green	= 1,
		Pink	= 2,
		Yellow	= 3,
		White	= 4
	}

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
