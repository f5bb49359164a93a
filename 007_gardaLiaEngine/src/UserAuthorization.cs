/*
 * Tracks whether a user is logged in and how many agreements are still unaccepted. It raises the
 * static Authorized event, which all instances share, whenever either value changes so that the
 * user is logged in and the count is zero.
 */
using System;
using System.Runtime.InteropServices;

namespace gardaLia.Engine
{
	public class UserAuthorization
	{
		public UserAuthorization()
		{
		}

		public static event Action Authorized;

		private bool _isLoggedIn = false;

		/// <summary>
		/// Starts at 99 as a placeholder. Authorization needs the count to reach 0, through
		/// decrements or the internal setter.
		/// </summary>
		private uint _unacceptedAgreementCount = 99;

		public bool IsLoggedIn
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this._isLoggedIn; }
			[param: MarshalAs(UnmanagedType.U1)]
			internal set
			{
				if (this._isLoggedIn != value)
				{
					this._isLoggedIn = value;
					if (this.IsAuthorized)
					{
						UserAuthorization.Authorized?.Invoke();
					}
				}
			}
		}

		public bool AgreementsAccepted
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (this._unacceptedAgreementCount == 0 ? true : false); }
		}

		public bool IsAuthorized
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (this._isLoggedIn && this._unacceptedAgreementCount == 0 ? true : false); }
		}

		public void AgreementAcceptedSuccessfully()
		{
			// Example: logged in with a count of 1, this sets 0 and raises Authorized.
			this.UnacceptedAgreementCount = this._unacceptedAgreementCount - 1;
		}

		/// <summary>
		/// Logging out first makes IsAuthorized false, so resetting the count to 99 raises nothing.
		/// </summary>
		public void Clear()
		{
			this.IsLoggedIn = false;
			this.UnacceptedAgreementCount = 99;
		}

		internal uint UnacceptedAgreementCount
		{
			get
			{
				return this._unacceptedAgreementCount;
			}
			set
			{
				if (this._unacceptedAgreementCount != value)
				{
					this._unacceptedAgreementCount = value;
					if (this.IsAuthorized)
					{
						UserAuthorization.Authorized?.Invoke();
					}
				}
			}
		}
	}
}
