/*
 * A named role holding a set of privileges, checked by name and changed by grant or revoke.
 */
using System.ComponentModel;
using garviNo.Cornerstone.DomainLibrary;
using System.Collections.Generic;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IRole : IEntity, ICornerstoneEntity, INotifyPropertyChanged
    {
        string Name { get; set; }
        ISet<IPrivilege> Privileges { get; set; }
        /// <summary>
        /// Checks by privilege name, while grant and revoke take IPrivilege objects.
        /// </summary>
        bool DemandPrivilege(string privilegeName);
        void GrantPrivilege(IPrivilege privilege, bool force);
        void RevokePrivilege(IPrivilege privilege, bool force);
    }
}
