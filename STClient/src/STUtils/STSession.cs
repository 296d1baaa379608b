using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using STClient;

namespace STUtils {
	public class STSession {

		public event EventHandler ActiveSessionChanged;

		public STSession() {
		}

		private Session _session;
		private Int32 _nMaxSessionId = 0;

		/// <summary>
		/// Gets and sets this objects MaxSessionId value
		/// </summary>
		public Int32 MaxSessionId {
			get {
				return _nMaxSessionId;
			}
			set {
				_nMaxSessionId = value;
			}
		}

		/// <summary>
		/// Gets and sets the active session; a change is reported to the service and to listeners
		/// </summary>
		public Session ActiveSession {
			get {
				return _session;
			}

			set {
				// only act when the session actually changes
				if (!object.ReferenceEquals(value, _session)) {
					// The swap, the service calls and the notification happen under the shared
					// lock, so handlers run while it is held and must not wait on another thread
					// that needs it.
					lock (Globals.g_oThreadSafe) {
						_session = value;
						Int32 nSessionId = Session.GetId(_session);

						Globals.g_oSTService.ST_UpdateLoginStatusAsync(nSessionId, Globals.g_oSTLogin.STUserInfo.Id, true);
						Globals.g_oSTService.ST_AddLogItemAsync(STService.LogItemType.SessionChanged, Globals.g_oSTLogin.STUserInfo.Id, null, nSessionId, null);

						// notify
						if (ActiveSessionChanged != null) {
							ActiveSessionChanged(this, EventArgs.Empty);
						}
					}
				}
			}
		}
	}
}
