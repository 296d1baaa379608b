using System;
using System.Collections.Generic;
using System.Data;
using STClient;

namespace STUtils {
	public class PermissionsEventArgs : EventArgs {
		public readonly IUserInfo User;

		public PermissionsEventArgs(IUserInfo user) {
			User = user;
		}
	}

	/// <summary>
	/// Permissions of one session, per member (null for every member) and type; unset ones are
	/// refused. Changed is raised only when a value really changes.
	/// </summary>
	public sealed class Permissions {
		public event EventHandler<PermissionsEventArgs> Changed;

		private Dictionary<KeyValuePair<Int32, PermissionType>, Boolean> _permissions = new Dictionary<KeyValuePair<Int32, PermissionType>, Boolean>();

		public Boolean this[IUserInfo user, PermissionType type] {
			get {
				Boolean allowed;
				lock (_permissions) {
					_permissions.TryGetValue(Key(user, type), out allowed);
				}
				return allowed;
			}
			set {
				Boolean changed;
				lock (_permissions) {
					changed = this[user, type] != value;
					_permissions[Key(user, type)] = value;
				}
				if (changed && Changed != null) {
					Changed(this, new PermissionsEventArgs(user));
				}
			}
		}

		private static KeyValuePair<Int32, PermissionType> Key(IUserInfo user, PermissionType type) {
			return new KeyValuePair<Int32, PermissionType>(user == null ? 0 : user.Id, type);
		}

		/// <summary>
		/// Loads the permissions that user grants in the session.
		/// </summary>
		public void LoadOwnerPermissions(Session session, IUserInfo user) {
			DataSet ds = Globals.g_oSTService.ST_GetPermissions(session.Id, user.Id);
			if (ds != null) {
				foreach (DataRow row in ds.Tables[0].Rows) {
					if (Convert.ToInt32(row[0]) == user.Id) {
						SessionContact grantee = row.IsNull(1) ? null : session.Contacts.FindById(Convert.ToInt32(row[1]));
						if (row.IsNull(1) || grantee != null) {
							this[grantee == null ? null : grantee.Contact, (PermissionType)Convert.ToInt32(row[2])] = Convert.ToBoolean(row[3]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads the permissions that each member of the session grants user, keyed by the member.
		/// </summary>
		public void LoadApplicantPermissions(Session session, IUserInfo user) {
			DataSet ds = Globals.g_oSTService.ST_GetPermissions(session.Id, user.Id);
			if (ds != null) {
				foreach (DataRow row in ds.Tables[0].Rows) {
					SessionContact granter = session.Contacts.FindById(Convert.ToInt32(row[0]));
					if (granter != null && granter.Contact.Id != user.Id && (row.IsNull(1) || Convert.ToInt32(row[1]) == user.Id)) {
						this[granter.Contact, (PermissionType)Convert.ToInt32(row[2])] = Convert.ToBoolean(row[3]);
					}
				}
			}
		}
	}
}
