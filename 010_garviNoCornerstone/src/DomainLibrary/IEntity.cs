using System;
using System.Collections.Generic;
using System.ComponentModel;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.DomainLibrary
{
	/// <summary>
	/// Base type for all entity and non-entity objects.
	/// </summary>
	public interface IEntity : INotifyPropertyChanged
	{
		/// <summary>
		/// The simple unique identity for the Entity.  Probably not used much, and not the Id field in sqlite or sqlserver.
		/// </summary>
		Guid Id { get; set; }

		/// <summary>
		/// Prepares the entity for use by the persistence layer.
		/// </summary>
		void InitializePersistence();

		/// <summary>
		/// The version field is for optimistic locking for the persistence implementation to prevent overwriting of a later write.
		/// </summary>
		int Version { get; set; }

		/// <summary>
		/// The local (physical) creation time
		/// </summary>
		DateTime CreatedTime { get; set; }

		/// <summary>
		/// The local (physical) last modified time
		/// </summary>
		DateTime ModifiedTime { get; set; }

		/// <summary>
		/// In unit of work or type of work implementations, you may need to be able to initialize entities with certain information upon creation.  The expected
		/// behaviour for implementations is to allow this at a moment's notice, and generally no piece of code should be relying on this behaviour except to 
		/// make sure that it has everything it needs.
		/// </summary>
		void InitializeNewInstance();
		
		/// <summary>
		/// Each check returns false and fills errMsgs with the reasons when it fails; callers
		/// should read the list only after a false result.
		/// </summary>
		bool CanDelete(out List<string> errMsgs);
		bool CanSave(out List<string> errMsgs);
		bool AllPropertiesValid(out List<string> errorMsgs);
		bool Validate();

		/// <summary>
		/// Broadcast a property changed event for every property known to this implementation.
		/// </summary>
		void FireAllPropertiesChanged();

		/// <summary>
		/// Broadcast a property changed event for this property name.
		/// </summary>
		/// <param name="propertyName"></param>
		void FirePropertyChanged(string propertyName);

		/// <summary>
		/// As some implementations of non-entity objects can occasionally be separated from the parent entity (Observable Collection Proxies, for example),
		/// we may need to get to the underlying (parent) object to get information that it might have about itself.  If we always use this utility method
		/// to get the ActualObject, the code will evaluate whether or not we need to get the parent, and if not, merely return itself.
		/// </summary>
		object ActualObject { get; }

		/// <summary>
		/// For validation to specific properties, this is where they would be recorded.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="errorMsg"></param>
		void AddError(string propertyName, string errorMsg);

		/// <summary>
		/// Note that IsValid is not managed directly, but via calls to AddError and RemoveError.
		/// </summary>
		bool IsValid { get; }

		/// <summary>
		/// Maps a property name to its current error text, so each property holds at most one
		/// message at a time.
		/// </summary>
		Dictionary<string, string> PropertyErrors { get; }
	}
}
