/*
 * Maps IRole to and from RoleDTO and matches roles by name rather than by id. Going out,
 * privileges are included only when the current persistence session asks for heavy entities.
 * Coming in, the DTO's privilege list is the full set: listed privileges are granted from the
 * privilege repository, and any others the role holds are revoked.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class RoleTranslator : EntityTranslator<IRole, IRoleRepository, RoleDTO>, IRoleTranslator
    {
        /// <summary>
        /// Looks the role up by dto.Name and returns its id, or Guid.Empty when no role has that
        /// name.
        /// </summary>
        public override Guid FindLocalIdentity(RoleDTO dto)
        {
            Guid rvalue = Guid.Empty;
            var roleRepo = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>();
            IRole found = roleRepo.GetByName(dto.Name);
            if (found != null)
            {
                rvalue = found.Id;
            }
            return rvalue;
        }
        protected override void AssignValuesFromEntity(IRole entity, RoleDTO dto)
        {
            if (entity != null)
            {
                base.AssignValuesFromEntity(entity, dto);

                // Read from the current session on each call, so the same role yields a DTO with
                // or without privileges depending on that session.
                bool shouldLoadHeavy = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().GetSession().LoadHeavyEntities;

                dto.Id = entity.Id;
                dto.Name = entity.Name;
                if (shouldLoadHeavy)
                {
                    foreach (var privilege in entity.Privileges)
                    {
                        dto.Privileges.Add
                        (
                            new PrivilegeDTO()
                                {
                                    Id = privilege.Id,
                                    Name = privilege.Name
                                }
                        );
                    }
                }
            }
        }
        protected override void AssignValuesToEntity(RoleDTO dto, IRole entity)
        {
            if (dto != null)
            {
                base.AssignValuesToEntity(dto, entity);

                entity.Id = dto.Id;
                entity.Name = dto.Name;
                // A null Privileges list leaves the role's grants unchanged, while an empty list
                // revokes them all.
                if (dto.Privileges != null)
                {
                    AssignPrivileges(dto, entity);
                }
            }
        }

        protected virtual void AssignPrivileges(RoleDTO dto, IRole entity)
        {
            var privIds = new List<Guid>();
            foreach (var privDTO in dto.Privileges)
            {
                var priv = ApplicationContainer.Instance.ResolveConcrete<IPrivilegeRepository>().GetById(privDTO.Id);
                entity.GrantPrivilege(priv, true);
                privIds.Add(privDTO.Id);
            }

            // Revocations are collected first and applied after the loop, so entity.Privileges
            // isn't changed while it is being enumerated. Example: the DTO lists A and B and the
            // role holds B and C, so A and B are granted and C is revoked.
            var removeList = new List<IPrivilege>();
            foreach (var priv in entity.Privileges)
            {
                if (!privIds.Contains(priv.Id))
                {
                    removeList.Add(priv);
                }
            }
            foreach (var revoke in removeList)
            {
                entity.RevokePrivilege(revoke, true);
            }
        }
    }
}
