using System;

namespace garviNo.Cornerstone.DomainLibrary
{
	/// <summary>
	/// Selects which mode the MLE runs in; None turns that mode off rather than naming a third
	/// kind.
	/// </summary>
	public enum MLEMode
	{
		K12,
		HE,
		None
	}

    /// <summary>
    /// Decides how the validator treats data entry; Off is a value of its own, distinct from
    /// Headless.
    /// </summary>
    public enum DataEntryMode
    {
        UserInterface,
        Headless,
        Off
    }
   
	/// <summary>
	/// Chooses the storage back end that session factories and managers configure themselves
	/// against.
	/// </summary>
	public enum PersistenceScheme
	{
		Sqlite,
		SqlServer,
		Memory
	}

    /// <summary>
    /// Passed to DoTransactedWork to pick the kind of session the work runs in.
    /// </summary>
    public enum SessionType
    {
        /// <summary>
        /// This is the standard transaction.  Any writes are committed to the database when done.  The data is not available outside the transaction
        /// until the transaction is committed.
        /// 
        /// Read Committed Isolation Level
        /// </summary>
        ReadAndWrite,

        /// <summary>
        /// This is a new session, with an isolation level of Read Uncommitted which allows "dirty reads" of the data, uncommitted reads, which could happen
        /// at any time as edits are made.  Sql Server does this best.  When calling Flush anywhere in this session, the data is "committed to this session",
        /// but is NOT wrapped in a transaction nor does it commit to the database proper.  Build test data in ReadOnly sessions as a best practice.
        /// 
        /// Read Uncommitted Isolation Level
        /// </summary>
        ReadOnly,

        /// <summary>
        /// This is a new session, with an isolation level of Read Uncommitted which allows "dirty reads" of the data, uncommitted reads, which could happen
        /// at any time as edits are made.  Sql Server does this best.  When calling Flush anywhere in this session, the data is "committed to this session",
        /// but is NOT wrapped in a transaction nor does it commit to the database proper.  Build test data in ReadOnly sessions as a best practice.
        /// 
        /// Read Uncommitted Isolation Level
        /// </summary>
        DirtyReadOnly
    }

    /// <summary>
    /// Names the modules a license can grant; the LMS and clicker values sit next to the core
    /// modules in one enum.
    /// </summary>
    public enum LicensedModule
    {
        Administration,
        API,
        ContentAndAssessmentDistribution,
        ReportsAndAnalysis,
		//LMS
		AngelLMS,
		BlackboardLMS,
		MoodleLMS,
		SakaiLMS,
		WebCTLMS,
		//iClicker
		vClickerME
    }

    public enum SchemaGenerationEventType
    {
        InProcess,
        PreSchemaGeneration,
        PostSchemaGeneration
    }

    /// <summary>
    /// Callback that receives a repository result once it is available.
    /// </summary>
    public delegate void RepositoryResultHandler<T>(T result);
	/// <summary>
	/// Save callback that receives both the entity and the ServiceResult describing how the save
	/// went.
	/// </summary>
	public delegate void RepositorySaveResultHandler<T>(T result, Services.ServiceModel.ServiceResult serviceResult);
}
