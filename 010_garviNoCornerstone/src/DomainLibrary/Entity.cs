using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.DomainLibrary
{
	/// <summary>
	/// Provides additional information for Entity validation and persistence
	/// </summary>
	[AttributeUsage( AttributeTargets.Assembly )]
	public class EntityAssembly : Attribute
	{
	}

	/// <summary>
	/// The base class for all entities (a primary domain object)
	/// </summary>
	/// <remarks>
	/// <p>
	/// Pretty standard validation stuff, the only item that may be surprising is the
	/// predetermined Id/ConsumePredeterminedId deal. This is used to assist in the
	/// NHibernate Conformist Associations issue regarding associating the relationship
	/// from the child end.  Mapping the FK as Id with an Id.assigned = "" is supposed
	/// to allow you to preassign the Id.  Since NHibernate runs a query to get the Id
	/// from the child entry using the FK provided we needed a way to get the Id back to
	/// NHibernate without causing this query to be run.
	/// </p>
	/// <p>
	/// The current design supports multiple data entry modes.  Entity validation and 
	/// notification is designed to optionally check whether validation is on or off. At
	/// present there are three modes and validation is applied according to the data mode.
	/// Turning validation off is generally done for performance reasons or by design.  In
	/// addition to containing validator notification code, entities check to make sure
	/// the property values have in fact changed before calling a validator.
	/// </p>
	/// </remarks> 
	[Serializable]
	public abstract class Entity : IEntity, INotifyPropertyChanged, IComparable, IDataErrorInfo
	{
		/// <summary>
		/// Reference to save rules
		/// </summary>
		private IValidationRuleSet saveValidationRules;

		/// <summary>
		/// Reference to delete rules
		/// </summary>
		private IValidationRuleSet deleteValidationRules;

		/// <summary>
		/// Collection of rules for individual properties
		/// </summary>
		private Dictionary<string, IValidationRuleSet> propertyValidationRules;

		/// <summary>
		/// Collection of error messages (excludes delete and save messages)
		/// </summary>
		[NonSerialized]
		private Dictionary<string, string> errors;

		/// <summary>
		/// Excludes among other things, all child entities. Not serialized, like errors, so a
		/// deserialized entity adds its rules again.
		/// </summary>
		[NonSerialized]
		private bool ValidationRulesAdded;

		/// <summary>
		/// Make sure that we don't access data entry mode while some other thread is modifying it
		/// </summary>
		private static object dataEntryModeMutex = new object();

		/// <summary>
		/// Easier than creating another library just to put this in, using a GUID to make it very hard to guess is good enough
		/// </summary>
		private static string dummyAccessValue = Guid.NewGuid().ToString();

		/// <summary>
		/// Caches the child properties
		/// </summary>
		static private Dictionary<Type, List<PropertyInfo>> childEntityProperties = new Dictionary<Type, List<PropertyInfo>>();

		/// <summary>
		/// A default date time for cases where we need to evaluate DateTime fields
		/// </summary>
		public static readonly DateTime DefaultDate = new DateTime( 1900, 1, 1 );

		/// <summary>
		/// The validator
		/// </summary>
		[NonSerialized]
		protected static IValidator validator;

		/// <summary>
		/// Cache of predetermined ids
		/// </summary>
		[NonSerialized]
		private static Dictionary<IEntity, Guid> predeterminedIds = new Dictionary<IEntity,Guid>();

		/// <summary>
		/// Supports preventing reentrant calls into child entity property changed notifications
		/// </summary>
		[NonSerialized]
		bool isHandlingChildEntityPropertyChanged = false;

		/// <summary>
		/// Setup the validation factory
		/// </summary>
		static Entity()
		{
			// The constructor sets this default before anything reads CurrentDataEntryMode, so
			// every entity starts in UserInterface mode.
			DefaultDataEntryMode = DataEntryMode.UserInterface;
			// The validator is registered as a singleton and resolved once, so all entity types
			// share this one instance.
			ApplicationContainer.Instance.RegisterTypeAsSingleton( typeof( IValidator ), typeof( Validator ) );
			validator = ApplicationContainer.Instance.ResolveConcrete<IValidator>();
		}

		/// <summary>
		/// Fired when a property is updated
		/// </summary>
		[field: NonSerialized]
		public virtual event PropertyChangedEventHandler PropertyChanged;

		#region Entity IEntity Implementation

		/// <summary>
		/// The number of pending predetermined ids
		/// </summary>
		public static int NumberOfPendingIds
		{
			get
			{
				int count = 0;
				// The lock matches the one in Set and Consume, so the count is not read while
				// another thread adds or removes an id.
				lock ( predeterminedIds )
				{
					count = predeterminedIds.Count;
				}

				return count;
			}
		}

		/// <summary>
		/// Sets a predetermined id for a particular entity
		/// </summary>
		/// <param name="entity">The entity to set a predetermined id for</param>
		/// <param name="id">The id to set</param>
		public static void SetPredeterminedId( IEntity entity, Guid id )
		{
			lock ( predeterminedIds )
			{
				// Setting the id again for the same entity replaces the earlier id and does not
				// add a second entry.
				predeterminedIds[entity] = id;
			}
		}

		/// <summary>
		/// Consumes and returns the previous set predetermined id
		/// </summary>
		/// <param name="entity">Entity to find predetermined id for</param>
		/// <returns>Guid.Empty if no id was set, the original Id otherwise</returns>
		public static Guid ConsumePredeterminedId( IEntity entity )
		{
			Guid id =  Guid.Empty;
			lock ( predeterminedIds )
			{
				// Each id can be consumed only once: a second call for the same entity returns
				// Guid.Empty until the id is set again.
				if ( predeterminedIds.ContainsKey( entity ) )
				{
					id = predeterminedIds[entity];
					predeterminedIds.Remove( entity );
				}
			}

			return id;
		}

		/// <summary>
		/// Starts validation mode
		/// </summary>
		public static void BeginValidationMode( DataEntryMode mode )
		{
			// The mutex is taken only on a client. Elsewhere the mode stack is reached only
			// through ContextDataManager and no lock is held.
			if ( ApplicationContainer.Instance.IsClient )
				Monitor.Enter( dataEntryModeMutex );

			try
			{
				List<DataEntryMode> modes = ContextDataManager.Get( ContextDataManager.ContextDataName.DataEntryMode ) as List<DataEntryMode>;
				if ( modes == null )
				{
					modes = new List<DataEntryMode>();
					// The list is created and stored on first use, so Begin and End calls nest as
					// a stack in the current context.
					ContextDataManager.Put( ContextDataManager.ContextDataName.DataEntryMode, modes );
				}

				modes.Add( mode );
			}
			finally
			{
				if ( ApplicationContainer.Instance.IsClient )
					Monitor.Exit( dataEntryModeMutex );
			}
		}

		/// <summary>
		/// Ends the validation mode
		/// </summary>
		public static void EndValidationMode()
		{
			if ( ApplicationContainer.Instance.IsClient )
				Monitor.Enter( dataEntryModeMutex );

			try
			{
				List<DataEntryMode> modes = ContextDataManager.Get( ContextDataManager.ContextDataName.DataEntryMode ) as List<DataEntryMode>;
				// Calling End more often than Begin does nothing once the stack is empty, and it
				// does not throw.
				if ( modes != null && modes.Count > 0 )
					modes.RemoveAt( modes.Count - 1 ); 
			}
			finally
			{
				if ( ApplicationContainer.Instance.IsClient )
					Monitor.Exit( dataEntryModeMutex );
			}
		}

		/// <summary>
		/// The default data entry mode
		/// </summary>
		public static DataEntryMode DefaultDataEntryMode { get; set; }

		/// <summary>
		/// Gets the current data entry mode
		/// </summary>
		public static DataEntryMode CurrentDataEntryMode
		{
			get
			{
				// The innermost mode set by BeginValidationMode wins; with none, DefaultDataEntryMode.
				DataEntryMode mode = DefaultDataEntryMode;
				if ( ApplicationContainer.Instance.IsClient )
					Monitor.Enter( dataEntryModeMutex );

				try
				{
					List<DataEntryMode> modes = ContextDataManager.Get( ContextDataManager.ContextDataName.DataEntryMode ) as List<DataEntryMode>;
					if ( modes != null && modes.Count > 0 )
						mode = modes[modes.Count - 1];
				}
				finally
				{
					if ( ApplicationContainer.Instance.IsClient )
						Monitor.Exit( dataEntryModeMutex );
				}

				return mode;
			}
		}

		/// <summary>
		/// The version of the entity, this is used for optimistic locking to handle concurrency issues
		/// </summary>
		public virtual int Version { get; set; }

		/// <summary>
		/// Initializes the identity pattern
		/// </summary>
		public virtual void InitializeNewInstance()
		{
			CreatedTime = DateTime.Now;
		}

		/// <summary>
		/// The primary identifier for the entity
		/// </summary>
		public virtual Guid Id { get; set; }

		/// <summary>
		/// When the entity was created
		/// </summary>
		public virtual DateTime CreatedTime { get; set; }

		/// <summary>
		/// When the entity was last updated
		/// </summary>
		public virtual DateTime ModifiedTime { get; set; }

		/// <summary>
		/// Determines whether the entity is deletable
		/// </summary>
		/// <param name="errMsgs">Out parameter containing validation errors</param>
		/// <returns>True if can delete, false otherwise</returns>
		public virtual bool CanDelete( out List<string> errMsgs )
		{
			bool deleted = true;
			errMsgs = null;

			// When the mode is Off, the method returns true and errMsgs stays null. Callers must
			// handle a null list.
			if ( CurrentDataEntryMode != DataEntryMode.Off )
			{
				NeedToAddRules();
				errMsgs = new List<string>();

				if ( deleteValidationRules != null )
				{
					IValidationRuleSet rules = deleteValidationRules.BrokenBy( this );
					errMsgs.AddRange( rules.Messages );
					// Delete is allowed only when the broken-rule set comes back empty.
					deleted = deleted && rules.IsEmpty;
				}
			}

			return deleted;
		}

		/// <summary>
		/// Determines whether the individual properties are valid
		/// </summary>
		public virtual bool IsValid
		{
			get
			{
			  // An Error made only of whitespace, such as the newlines added by AppendLine, still
			  // counts as valid.
			  return string.IsNullOrEmpty( Error ) || Error.Trim().Length == 0;
			}
    }

    /// <summary>
		/// Validates the entitiy's properties
		/// </summary>
		public virtual bool Validate()
		{
		  List<IEntity> checkedEntities = new List<IEntity>();
      return Validate( checkedEntities );
		}

    /// <summary>
    /// Validates the entitiy's properties, adding all checked entities to the passed in list
    /// </summary>
    private bool Validate(List<IEntity> checkedEntities)
    {
      bool valid = true;

      if (CurrentDataEntryMode != DataEntryMode.Off)
      {
        NeedToAddRules();
        // The entity is recorded before its children are visited, so a cycle that leads back here
        // is skipped and does not recurse forever.
        checkedEntities.Add(this);

        // Children are found only when InitializePersistence has cached this type. Without that
        // cache, child entities are not validated.
        if (childEntityProperties.ContainsKey(GetType()))
        {
          foreach (PropertyInfo prop in childEntityProperties[GetType()])
          {
            Entity entity = prop.GetValue(this, new object[0]) as Entity;
            // Every child is visited even after one fails, so each child gets its own errors
            // filled in.
            if ( entity != null && !checkedEntities.Contains( entity ) && !entity.Validate( checkedEntities ) )
              valid = false;
          }
        }

        if (propertyValidationRules != null)
        {
          foreach (string property in propertyValidationRules.Keys)
          {
            ValidateProperty(property);
            if ( !IsValid )
              valid = false;
            // The change notice is raised after each property is validated, so bound views read
            // the new error text.
            HandlePropertyChanged(property);
          }
        }
      }

      return valid;
    }

    /// <summary>
		/// Checks to see if a entity is saveable or not
		/// </summary>
		/// <param name="errMsgs">Out parameter containing validation errors</param>
		/// <returns>True if can save, otherwise false</returns>
		public virtual bool CanSave( out List<string> errMsgs )
		{
		  List<IEntity> checkedEntities = new List<IEntity>();
      return CanSave(out errMsgs, checkedEntities);
		}
    
    /// <summary>
    /// Checks to see if a entity is saveable or not, and notes all checked entities
    /// </summary>
    /// <param name="errMsgs">Out parameter containing validation errors</param>
    /// <returns>True if can save, otherwise false</returns>
    private bool CanSave(out List<string> errMsgs, List<IEntity> checkedEntities)
    {
      bool saveable = true;
      errMsgs = null;

      if ( CurrentDataEntryMode != DataEntryMode.Off )
      {
        NeedToAddRules();
        checkedEntities.Add(this);
        errMsgs = new List<string>();

        // Check child entities
        if (childEntityProperties.ContainsKey(GetType()))
        {
          foreach (PropertyInfo prop in childEntityProperties[GetType()])
          {
            // NHibernate dynamically generated proxies are a pain. Strictly check arbitray object.
            bool checkObject = true;
            if (checkObject)
            {
              if (prop.GetValue(this, new object[0]) != null)
              {
                string assemblyName = prop.GetValue(this, new object[0]).GetType().Assembly.GetName().Name;
                if (assemblyName == "DynamicProxyGenAssembly2")
                {
                  checkObject = false;
                }
              }
            }

            if (checkObject)
            {
              Entity entity = prop.GetValue(this, new object[0]) as Entity;
              if (entity != null && !checkedEntities.Contains(entity))
              {
                List<string> childValidationErrors;
                if (!entity.CanSave(out childValidationErrors, checkedEntities))
                {
                  saveable = false;
                  errMsgs.AddRange(childValidationErrors);
                  // The loop stops at the first child that cannot be saved, so later children are
                  // not checked and their messages are left out.
                  break;
                }
                else if (!entity.AllPropertiesValid(out childValidationErrors))
                {
                  saveable = false;
                  errMsgs.AddRange(childValidationErrors);
                }
              }
            }
          }
        }

        // Check this entity's properties
        List<string> errorMessages;
        // This entity's properties are checked even when a child has already failed, so its own
        // messages are added to errMsgs as well.
        if (!AllPropertiesValid(out errorMessages))
        {
          saveable = false;
          errMsgs.AddRange(errorMessages);
        }

        // Check this entity's entity rules
        if (saveValidationRules != null)
        {
          IValidationRuleSet rules = saveValidationRules.BrokenBy(this);
          errMsgs.AddRange(rules.Messages);
          // saveable is joined with the earlier result, so if any earlier step failed the method
          // still returns false.
          saveable = saveable && rules.IsEmpty;
        }
      }

      return saveable;
    }

		/// <summary>
		/// Forces validation on the entire entity, without checking for broken save/delete rules or child entity validity
		/// </summary>
		/// <param name="errorMsgs">Out parameter containing validation errors</param>
		/// <returns>True if all properties are valid</returns>
		public virtual bool AllPropertiesValid( out List<string> errorMsgs )
		{
			bool valid = true;
			errorMsgs = null;

			if ( CurrentDataEntryMode != DataEntryMode.Off )
			{
				NeedToAddRules();
				errorMsgs = new List<string>();

				// propertyValidationRules is set by AddValidationRules, which NeedToAddRules
				// calls, so it is not null at this point.
				foreach ( KeyValuePair<string, IValidationRuleSet> ruleKey in propertyValidationRules )
				{
					IValidationRuleSet rule = ruleKey.Value.BrokenBy( this );

					// We also want this to seed the errors array for future ( that they have not already been processed )
					errors[ruleKey.Key] = String.IsNullOrEmpty( rule.Messages.ToNewLineSeparatedString() ) ? null : rule.Messages.ToNewLineSeparatedString();

					if ( !rule.IsEmpty )
					{
						errorMsgs.AddRange( rule.Messages );
						valid = false;
						// The loop stops at the first property with broken rules. Later properties
						// keep their earlier entries in errors.
						break;
					}
				}
			}

			return valid;
		}

		/// <summary>
		/// Gets error for supplied column or empty string if column not found
		/// </summary>
		/// <param name="columnName">The column / property name</param>
		/// <returns>An error message for the column</returns>
		public virtual string this[string columnName]
		{
			get
			{
				string error = string.Empty;
				if ( CurrentDataEntryMode != DataEntryMode.Off )
				{
					NeedToAddRules();

					// When the column has no entry, TryGetValue sets error to null, so the indexer
					// returns null rather than the empty string set above.
					errors.TryGetValue(columnName, out error);
				}

				return error; 
			}
		}

		/// <summary>
		/// Returns single string contain all validation errors for all properties
		/// </summary>
		public virtual string Error
		{
			get
			{
				string error = string.Empty;
				if ( CurrentDataEntryMode != DataEntryMode.Off )
				{
					NeedToAddRules();

					StringBuilder sb = new StringBuilder();
					// Each non-blank message goes on its own line. For example, two broken
					// properties give "A\r\nB\r\n".
					foreach ( KeyValuePair<string, string> keyValue in errors )
					{
						if ( keyValue.Value != null && keyValue.Value.Trim().Length > 0 )
							sb.AppendLine( keyValue.Value );
					}
					error = sb.ToString();
				}

				return error;
			}
		}
    #endregion

		#region IEntity Member
		/// <summary>
		/// This is concrete entities should override this to support entity validation
		/// </summary>
		/// <remarks>
		/// You should not add rules for collections, but if you do, you should return a rules that are empty, or we will have problems
		/// </remarks>
		protected virtual IValidationRuleSet CreateValidationRuleSet() { return null; }
		#endregion

		#region Validation Methods

		/// <summary>
		/// Simulates a PropertyChanged event for all properties
		/// </summary>
		public virtual void FireAllPropertiesChanged()
		{
			if ( CurrentDataEntryMode != DataEntryMode.Off )
			{
				List<Entity> handledEntities = new List<Entity>();

				RecurseFireAllPropertiesChanged( this, handledEntities );
			}
		}

		/// <summary>
		/// Recursively fires property changed events for all properties
		/// </summary>
		/// <param name="entity">The entity to check</param>
		private static void RecurseFireAllPropertiesChanged( Entity entity, IList<Entity> handledEntities )
		{                       
			if ( entity != null )
			{
				foreach ( PropertyInfo prop in entity.GetType().GetProperties( BindingFlags.Instance | BindingFlags.Public ) )
				{
					// The handlers are raised once for every public property. This includes
					// properties that do not hold entities.
					if ( entity.PropertyChanged != null )
						entity.PropertyChanged( entity, new PropertyChangedEventArgs( prop.Name ) );

					if ( typeof( IEntity ).IsAssignableFrom( prop.PropertyType ) )
					{
						Entity childEntity = prop.GetValue( entity, new object[0] ) as Entity;

						// handledEntities keeps each child from being visited twice, so a cycle
						// does not recurse forever. The root entity is never added to this list.
						if ( childEntity != null && !handledEntities.Contains( childEntity ) )
						{
							handledEntities.Add( childEntity );

							RecurseFireAllPropertiesChanged( childEntity, handledEntities );
						}
					}
				}
			}
		}

		/// <summary>
		/// Fire property changed event
		/// </summary>
		/// <param name="propertyName">Name of property changed</param>
		public virtual void FirePropertyChanged( string propertyName )
		{
			HandlePropertyChanged( propertyName );
		}

		/// <summary>
		/// Handles the PropertyChanged events
		/// </summary>
		/// <param name="propName">Property changed</param>
		protected virtual void HandlePropertyChanged( string propName )
		{       
			if ( PropertyChanged != null && CurrentDataEntryMode != DataEntryMode.Off )
				PropertyChanged( this, new PropertyChangedEventArgs( propName ) );
		}

		/// <summary>
		/// Used by entities to encapsulate properties with validation
		/// </summary>
		/// <typeparam name="T">The type of the property</typeparam>
		/// <param name="propertyName">The property name to update</param>
		/// <param name="propertyField">The backing store for the property</param>
		/// <param name="newValue">The new propery value</param>
		protected virtual void SetProperty<T>( string propertyName, ref T propertyField, T newValue )
		{
			// In UserInterface mode an unchanged value is ignored. In any other mode the value is
			// assigned and the steps below run even when it is equal.
			if ( CurrentDataEntryMode != DataEntryMode.UserInterface || !Object.Equals( newValue, propertyField ) )
			{
				T oldValue = propertyField;
				propertyField = newValue;

				// If the letter count is greater than the max before, this shrinks the string so we need to clear this
				// out before validation
				if ( errors != null && errors.ContainsKey( propertyName ) )
					errors[propertyName] = String.Empty;

				// Validation on set runs only when a database manager singleton is mapped and its
				// ShouldValidatePropertySet is true.
				if ( ApplicationContainer.Instance.IsSingletonMapped<IDatabaseManager>() && ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().ShouldValidatePropertySet)
				{
					if ( CurrentDataEntryMode == DataEntryMode.UserInterface )
					{
						// The handler is unhooked from the old value before it is hooked to the
						// new one, so a replaced child stops passing on its changes.
						RemovePropertyEventHandlers( oldValue );
						AddPropertyEventHandlers( propertyField );
						ValidateProperty( propertyName );
						HandlePropertyChanged( propertyName );
					}
					else if ( CurrentDataEntryMode == DataEntryMode.Headless )
					{
						ValidateProperty( propertyName );
					}
				}
			}
		}

		/// <summary>
		/// Remove any event handlers on a property
		/// </summary>
		/// <param name="obj">The property being updated</param>
		protected void RemovePropertyEventHandlers( object obj )
		{
			INotifyPropertyChanged changed = obj as INotifyPropertyChanged;
			if ( changed != null )
			{
				changed.PropertyChanged -= HandleChildEntityPropertyChanged;
			}
		}

		/// <summary>
		/// Add property handlers for entity properties
		/// </summary>
		/// <param name="obj">The entity to add</param>
		protected void AddPropertyEventHandlers( object obj )
		{ 
			// The debugger stops here if an entity tries to listen to its own change events.
			if ( obj == this )
				Debugger.Break();

			// In Headless mode no child handler is attached, so child changes are not passed on.
			if ( CurrentDataEntryMode != DataEntryMode.Headless )
			{
				INotifyPropertyChanged changed = obj as INotifyPropertyChanged;
				if ( changed != null )
					changed.PropertyChanged += HandleChildEntityPropertyChanged;
			}
		}

		/// <summary>
		/// Helper function to add rules that will populate a ruleKey with rules from a ruleset
		/// </summary>
		/// <param name="validator">The entity validator</param>
		protected void AddValidationRules( IEntityValidator validator )
		{
			// According to the contract we might return a null object
			if ( validator != null )
			{
				// The validator is given the current mode before it builds its rules, so the rule
				// sets can depend on that mode.
				validator.CurrentDataEntryMode = CurrentDataEntryMode;

				foreach ( KeyValuePair<string, IValidationRuleSet> propertyRule in validator.GetPropertyRules() )
					AddPropertyRules( propertyRule.Key, propertyRule.Value );

				AddSaveRules( validator.GetSaveRules() );
				AddDeleteRules( validator.GetDeleteRules() );
			}
		}

		/// <summary>
		/// Implements supporting the entity validator
		/// </summary>
		protected virtual IEntityValidator GetEntityValidator()
		{
			return null;
		}

		#endregion

		#region IPersistenceContract implementation

		/// <summary>
		/// Initializes the cache of child properies to the entity
		/// </summary>
		public virtual void InitializePersistence()
		{
			List<PropertyInfo> children = new List<PropertyInfo>();
      if (Debugger.IsAttached && GetType() == null)
        Debugger.Break();
			// The cache is keyed by type and shared by all instances. A later call for the same
			// type replaces the list.
			childEntityProperties[GetType()] = children;
			foreach (PropertyInfo property in GetType().GetProperties())
				if (typeof(IEntity).IsAssignableFrom(property.PropertyType))
					children.Add(property);
		}

		/// <summary>
		/// Virtual method to add validation based on this particular Entity
		/// </summary>
		protected virtual void AddValidationRules()
		{
			// errors and the rule dictionary are made here, so the indexer, Error and AddError
			// need NeedToAddRules to have run first.
			errors = new Dictionary<string, string>();
			propertyValidationRules = new Dictionary<string, IValidationRuleSet>();

			if (childEntityProperties.ContainsKey(GetType()))
			{
				List<PropertyInfo> childProps = childEntityProperties[GetType()];
				foreach (PropertyInfo property in childProps)
				{
					if (typeof(IEntity).IsAssignableFrom(property.PropertyType))
					{
						// The child entity might be null, but could be initalized at some later stage, hence the check
						AddPropertyEventHandlers(property.GetValue(this, new object[0]));
					}
				}
			}

			AddValidationRules(GetEntityValidator());
			// The flag is set only after all rules are added. If an exception is thrown before
			// this point, the next access runs the whole setup again.
			ValidationRulesAdded = true;
		}

		/// <summary>
		/// Method must be called to add entity save validation rules
		/// </summary>
		/// <param name="rules">Ruleset for entity</param>
		protected void AddSaveRules( IValidationRuleSet rules )
		{
			saveValidationRules = rules;
		}

		/// <summary>
		/// Method must be called to add delete validation rules
		/// </summary>
		/// <param name="rules">Ruleset for entity</param>
		protected void AddDeleteRules( IValidationRuleSet rules )
		{
			deleteValidationRules = rules;
		}

		/// <summary>
		/// Method must be called to add entity property validation rules
		/// </summary>
		/// <param name="propertyName">Name of property</param>
		/// <param name="rules">Ruleset for property</param>
		protected void AddPropertyRules( string propertyName, IValidationRuleSet rules )
		{
			// We may be replacing a rule set, that's ok.
			propertyValidationRules[propertyName] = rules;
		}
		#endregion

		/// <summary>
		/// The handler that notifies the entity of property changes in child entities
		/// </summary>
		/// <param name="sender">The sending child entity</param>
		/// <param name="e">The notification parameters</param>
		private void HandleChildEntityPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( !isHandlingChildEntityPropertyChanged )
			{
				// The flag stops a change notice raised while passing a notice on from coming back
				// in and looping.
				isHandlingChildEntityPropertyChanged = true;

				try
				{
					if ( PropertyChanged != null )
						PropertyChanged( sender, e );
				}
				finally
				{
					isHandlingChildEntityPropertyChanged = false;
				}
			}
		}

		/// <summary>
		/// Validates a property
		/// </summary>
		/// <param name="propertyName">Name of the property to validate</param>
		protected void ValidateProperty( string propertyName )
		{
			NeedToAddRules();
			string errorMessages = String.Empty;

			foreach ( KeyValuePair<string, IValidationRuleSet> keyValue in propertyValidationRules )
			{
				if ( keyValue.Key == propertyName )
					errorMessages += keyValue.Value.BrokenBy( this ).Messages.ToNewLineSeparatedString();
			}

			// A null entry means the property has no error. Error and the Trim checks skip it.
			errors[propertyName] = String.IsNullOrEmpty( errorMessages ) ? null : errorMessages;
		}

		/// <summary>
		/// Adds a new error to the errors collection. This is available to other libraries
		/// for performing custom validation on entities
		/// </summary>
		/// <param name="propertyName">The name of the property which has a problem (cannot be null)</param>
		/// <param name="errorMsg">The error message</param>
		public virtual void AddError( string propertyName, string errorMsg )
		{
			// errors is made when the rules are added.
			NeedToAddRules();
			errors[propertyName] = String.IsNullOrEmpty( errorMsg ) ? null : errorMsg;
			HandlePropertyChanged( propertyName );
		}

		/// <summary>
		/// The property errors
		/// </summary>
		public virtual Dictionary<string, string> PropertyErrors
		{
			get { return errors; }
		}

		/// <summary>
		/// Adds the validation rules
		/// </summary>
		private void NeedToAddRules()
		{
			if ( !ValidationRulesAdded )
				AddValidationRules();
		}

		/// <summary>
		/// Used within repositories to get the concrete class for an entity e.g. Instructor is circumvented
		/// so we understand that it is really a HumanInteractionInstructor
		/// </summary>
		public virtual object ActualObject { get { return this; } }

		/// <summary>
		/// To support some silly static analysis tools and debugging,
		/// this method takes a reference to an accessible generic 
		/// type and never does anything
		/// </summary>
		/// <typeparam name="T">An arbitrary type</typeparam>
		/// <param name="val">An accessible instance of the class</param>
		public static void DummyAccess<T>( T val )
		{
			// The value is a new random GUID string for each process, so in practice this branch
			// never runs.
			if ( val != null && val.ToString() == dummyAccessValue )
				Console.Out.WriteLine( "The universe has ended" );
		}

		/// <summary>
		/// By default comparison is against the entity ids
		/// </summary>
		/// <param name="obj">Another object</param>
		/// <returns>Returns the comparison of the two ids, or -1 if the object is not an entity</returns>
		public virtual int CompareTo( object obj )
		{
			Entity entity = obj as Entity;
			// Any object that is not an Entity, null included, sorts before this one.
			if ( entity == null ) return -1;

			return Id.CompareTo( entity.Id );
		}
	}
}
