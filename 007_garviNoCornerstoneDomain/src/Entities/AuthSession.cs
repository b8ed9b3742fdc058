/*
 * Serializable session entity that pairs an authorized user with the time it was last used; both
 * are plain auto-properties with no validation.
 */
using System;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Domain.Entities {
	[Serializable]
	public class AuthSession : Entity, IAuthSession {
		public AuthSession( ) {
		}

		public virtual DateTime LastUsed {
			get;
			set;
		}

		public virtual IUser AuthorizedUser {
			get;
			set;
		}
	}
}
