/*
 * Extends User with a default search engine and a contact-permission flag. It adds a shallow
 * clone, a bulk UpdateUserInfo used by the profile form after a successful save, and Clear, which
 * returns the record to an anonymous state that User.IsValid rejects.
 */
using System;

namespace STClient
{
	[Serializable]
	public class UserInfo : User, ICloneable
	{
		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}
	
		public virtual UserInfo Clone()
		{
			// MemberwiseClone is shallow, so the copy shares the same Image, thumbnail and
			// SearchEngineInfo references as the original.
			UserInfo oUserInfo = (UserInfo) MemberwiseClone();

			return oUserInfo;
		}

		public void UpdateUserInfo(int nUserId, 
									string email,
									string nickname, 
									System.Drawing.Image img,
									SearchEngineInfo searchEngine,
									bool allowContact)												
		{
			// Each assignment goes through a setter that raises Updated, so one call signals
			// listeners six times.
			AllowContact = allowContact;
			Id = nUserId;
			EmailAddress = email;
			NickName = nickname;
			Image = img;
			DefaultSearchEngine = searchEngine;
		}
		#endregion

		#region member vars
		bool _allowContact;
		SearchEngineInfo _defaultSearchEngine;

		#endregion

		public SearchEngineInfo DefaultSearchEngine
		{
			get{ return _defaultSearchEngine; }
			set 
			{
				_defaultSearchEngine = value;
				this.SignalUpdated();
			}
		}

		public bool AllowContact
		{
			get
			{
				return _allowContact;
			}
			set
			{
				_allowContact = value;
				this.SignalUpdated();
			}
		}

		/// <summary>
		/// 重置为匿名用户
		/// </summary>
		public void Clear()
		{
			// Id 0 makes User.IsValid false, and setting Image to null makes the Image getter fall
			// back to the standard picture.
			Id = 0;	
			EmailAddress = null;
			NickName = null;
			Image = null;
			DefaultSearchEngine = null;			
			AllowContact = false;
		}

        #region Instance Constructor

		public UserInfo()
		{			
		}		
		#endregion
	}
}
