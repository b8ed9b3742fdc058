/*
 * A login account with a username, a password hash, an email, a last login date, a single role and
 * its auth sessions.
 */
using garviNo.Cornerstone.DomainLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IUser : IEntity, ICornerstoneEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// Role checks by name or by IRole object; RoleName is read-only, and a user holds one
        /// Role.
        /// </summary>
        bool IsInRole(string roleName);
        bool IsInRole(IRole role);

        IRole Role { get; set; }
        ICollection<IAuthSession> AuthSessions { get; set; }

        string Username { get; set; }
        string PasswordHash { get; set; }
        string DisplayableName { get; }

        bool RequiresPasswordChange { get; set; }

        DateTime LastLoginDate { get; set; }

        string RoleName { get; }

        string Email { get; set; }
    }
}
