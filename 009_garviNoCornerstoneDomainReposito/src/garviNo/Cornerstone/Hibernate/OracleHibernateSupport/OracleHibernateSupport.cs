/*
 * Part of the Oracle implementation of INativeDatabaseSupport: the one-argument script call
 * forwards to the two-argument overload with an empty parameter string, and DataFilePath holds
 * whatever value callers set.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using NHibernate.Cfg;
using NHibernate.Cfg.Loquacious;


namespace garviNo.Cornerstone.Hibernate.OracleHibernateSupport
{
	public partial class OracleHibernateSupport : INativeDatabaseSupport
	{
		#region INativeDatabaseSupport Members

		public void ExecuteScript(string filename)
		{
			ExecuteScript(filename, string.Empty);
		}

		#region Schema Upgrade

		/// <summary>
		/// An auto-property with no validation, so null or relative paths are stored as given.
		/// </summary>
		public string DataFilePath
		{
			get;
			set;
		}

		#endregion

		#endregion

	}
}
