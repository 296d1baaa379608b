/*
 * Represents a user by id, email, nickname, colour id and picture. Every setter raises Updated so
 * that listeners can refresh. When no image is set, the Image getter returns a shared default
 * image. A thumbnail of kTHUMBIMG_WIDTH by kTHUMBIMG_HEIGHT is built on first read and cached
 * until Image is replaced, with both fields guarded by _imageLock. IsValid defines a registered
 * user as one that is non-null with a positive Id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SearchUtils;

namespace STClient
{
	[Serializable]
	public class User : IUserInfo
	{
		#region static members

		public static ushort	kTHUMBIMG_WIDTH = 30;
		public static ushort	kTHUMBIMG_HEIGHT = 30;
		
		private static readonly Image  s_standardContactImage = (Image)Globals.g_ResMgr.GetObject("STDefault");
		/// <summary>
		/// Built once from the same "STDefault" resource when the type is initialised, so later
		/// changes to the public size fields do not resize it, though they do affect
		/// GetThumbnailImage.
		/// </summary>
		private static readonly Image s_standardContactThumbnailImage = 
                    ((Image)Globals.g_ResMgr.GetObject("STDefault")).GetThumbnailImage(kTHUMBIMG_WIDTH, kTHUMBIMG_HEIGHT, null, IntPtr.Zero);

		public static bool IsValid(IUserInfo user)
		{
			// Id 0 or negative counts as not registered; UserInfo.Clear resets Id to 0 for this
			// reason.
			return user != null && user.Id > 0;
		}

		internal static Image StandardContactImage
		{
			get { return s_standardContactImage; }
		}
 
		internal static Image StandardContactThumbnailImage
		{
			get { return s_standardContactThumbnailImage; }
		}
 
		internal static Image GetThumbnailImage(Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			return image.GetThumbnailImage(kTHUMBIMG_WIDTH, kTHUMBIMG_HEIGHT, null, IntPtr.Zero);
		}
		#endregion

		#region events
		public event EventHandler Updated;
 
		protected void SignalUpdated()
		{
			// The check avoids invoking the event when there are no subscribers.
			if (Updated != null)
			{
				Updated(this, EventArgs.Empty);
			}
		}
		#endregion
		#region member vars
		private object				_imageLock = new object();
		ushort						_nColorId;		
		int							_nUserId;		
		Image						_image;
		Image						_thumbnail;

		string						_emailAddress;
		string						_nickName;
		#endregion
		#region constructors
        public User() { }

		protected User(int userId)
		{
			_nUserId = userId;
		}

		#endregion
		#region public

		public string DisplayName
		{
			get
			{
				string strDisplayName = this.NickName;

				if (strDisplayName == null ||
					strDisplayName.Trim() == "")
				{
					strDisplayName = this.EmailAddress;

					if (strDisplayName != null)
					{
						int nIndex = strDisplayName.IndexOf('@');
						if (nIndex > 0)
						{
							strDisplayName = strDisplayName.Substring(0, nIndex);
						}
					}
				}

				return strDisplayName;
			}
		}

		public string EmailAddress
		{
			get{ return _emailAddress; }
			set 
			{
				_emailAddress = value;
				this.SignalUpdated();
			}
		}

		public string NickName
		{
			get{ return _nickName; }
			set 
			{
				_nickName = value;	
				this.SignalUpdated();
			}
		}

		public ushort ColorId
		{
			get{ return _nColorId; }
			set 
			{
				_nColorId = value;
				this.SignalUpdated();
			}
		}

		public int Id
		{
			get{ return _nUserId; }
			set 
			{
				_nUserId = value;
				this.SignalUpdated();
			}
		}
 
		public Image Image 
		{
			get 
			{
				lock (_imageLock)
				{
					// Never returns null, so callers such as the profile form can display or
					// upload the result directly.
					return _image == null ? User.StandardContactImage : _image; 
				}
			}
			set
			{
				lock (_imageLock)
				{
					_image = value;
					// Clearing the cached thumbnail makes the next Thumbnail read rebuild it from
					// the new image.
					_thumbnail = null;
				}
				this.SignalUpdated();
			}
		}
 
		public Image Thumbnail
		{
			get
			{
				lock (_imageLock)
				{
					if (_thumbnail == null)
					{
						try
						{
							lock(_imageLock)
							{
								_thumbnail = User.GetThumbnailImage(this.Image);
							}
						}
						catch
						{
							// If building the thumbnail throws, the shared default thumbnail is
							// cached instead and reused on later reads.
							_thumbnail = User.StandardContactThumbnailImage;
						}
					}
					return _thumbnail;
				}
			}
		}

		#endregion

		
	}
}
