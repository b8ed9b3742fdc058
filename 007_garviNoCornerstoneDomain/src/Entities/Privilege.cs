/*
 * Persistent privilege entity identified by name, plus a schema-generation step that seeds one
 * privilege per StandardPrivilege value and grants them to the fixed roles.
 * CreateStandardPrivileges first ensures every name exists through GuaranteePrivilegeExists. It
 * then looks each name up again through the privilege repository when granting, so the seeding
 * loop must run before the grants.
 */
using System;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Configuration;
using System.Security.Permissions;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Domain.Entities {
	[Serializable]
	public class Privilege : Entity, IPrivilege {
		public delegate bool Authorizor();

		public enum StandardPrivilege {
			None = 0,
			ReadStudent,
			ModifyStudent,
			ReadUser,
			ModifyUser,
			ReadSecurity,
			ModifySecurity,
			ReadTeacher,
			ModifyTeacher,
			ReadInfrastructure,
			ModifyInfrastructure,
			ReleaseToPublic,
			ReleaseFirmware
		}

		private string name;

		public Privilege( ) {
		}

		/// <summary>
		/// Returns the enum member's name, for example "ReadStudent"; that name is the key that
		/// privileges are stored and looked up by.
		/// </summary>
		public static String GetStandardPrivilegeName( StandardPrivilege priv ) {
			return Enum.GetName( typeof( StandardPrivilege ), priv );
		}

		public virtual String Name {
			get { return name; }
			set { SetProperty( "Name", ref name, value); }
		}

		[SchemaGenerationMethod(Order = 22)]
		static public void CreateStandardPrivileges(IPersistenceSession session) {
			// Includes None, so a None privilege is created too; the guest role below is granted
			// it.
			foreach(StandardPrivilege priv in Enum.GetValues( typeof( StandardPrivilege ) )) {
				GuaranteePrivilegeExists( session, GetStandardPrivilegeName(priv) );
			}

			//grant every standard privilege to the fixed admin role
			IRole cssRole = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>().GetFixedAdminRole();

			// Each fixed role is granted privileges only if the repository returns it; the admin
			// role receives every standard privilege.
			if(cssRole != null) {
				foreach ( StandardPrivilege priv in Enum.GetValues( typeof( StandardPrivilege ) ) ) {
					IPrivilege foundPriv = ApplicationContainer.Instance.ResolveConcrete<IPrivilegeRepository>().GetByName( GetStandardPrivilegeName( priv ) );
					cssRole.GrantPrivilege( foundPriv, true );
				}
			}

			// Teachers get only the two read privileges, for students and for teachers.
			cssRole = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>().GetFixedTeacherRole();
			if ( cssRole != null ) {
				cssRole.GrantPrivilege( ApplicationContainer.Instance.ResolveConcrete<IPrivilegeRepository>().GetByName( GetStandardPrivilegeName( StandardPrivilege.ReadStudent ) ), true );
				cssRole.GrantPrivilege( ApplicationContainer.Instance.ResolveConcrete<IPrivilegeRepository>().GetByName( GetStandardPrivilegeName( StandardPrivilege.ReadTeacher ) ), true );
			}
			cssRole = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>().GetFixedGuestRole();
			if ( cssRole != null ) {
				cssRole.GrantPrivilege( ApplicationContainer.Instance.ResolveConcrete<IPrivilegeRepository>().GetByName( GetStandardPrivilegeName( StandardPrivilege.None ) ), true );
			}

			cssRole = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>().GetFixedReleaseManagerRole();

			if ( cssRole != null ) {
				cssRole.GrantPrivilege( ApplicationContainer.Instance.ResolveConcrete<IPrivilegeRepository>().GetByName( GetStandardPrivilegeName(StandardPrivilege.ReleaseFirmware) ), true);
			}
		}

		static private void GuaranteePrivilegeExists(IPersistenceSession session, String name) {
			// Creates and saves the privilege only when no privilege with that name exists, so
			// running the step again adds no duplicates.
			if(ApplicationContainer.Instance.ResolveConcrete<IPrivilegeRepository>().GetByName(name) == null) {
				IPrivilege priv = ApplicationContainer.Instance.ResolveConcrete<IPrivilegeRepository>().Create();
				priv.Name = name;
				ApplicationContainer.Instance.ResolveConcrete<IPrivilegeRepository>().Save( priv );
			}
		}
	}
}
