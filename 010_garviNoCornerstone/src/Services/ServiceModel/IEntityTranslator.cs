using System;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	/// <summary>
	/// Translates in both directions between stored entities and DTOs; RestoreEntity produces an
	/// entity and StoreEntity produces a DTO.
	/// </summary>
	public interface IEntityTranslator<T,U> where T: IEntity where U: IDTO
	{
        T RestoreEntity(U dto);

        U StoreEntity(T entity);

        /// <summary>
        /// Resolves which local entity Id a DTO corresponds to.
        /// </summary>
        Guid FindLocalIdentity(U dto);

		/// <summary>
		/// We may not want to wipe out the data contained in the ModifiedTime - this controls whether or not we desire to do that.  
		/// 
		/// Due to historical and wholly arbitrary reasons, ModifiedTime was not mapped to DTOs until later on, so the default behaviour has become to 
		/// avoid that for ease of use.  
		/// </summary>
		bool ShouldIncludeModifiedTime { get; set; }

		/// <summary>
		/// Determines whether or not we respect the Id of an incomming object in a DTO.  IDs will be chosen by the system if this flag is set to true 
		/// and a new entity is always created.
		/// </summary>
		bool PreserveIds { get; set; }

		/// <summary>
		/// Set while importing from an outside system, where incoming ids and values may differ
		/// from the local ones.
		/// </summary>
		bool IsUpdatingFromExternalSystem { get; set; }
	}
}
