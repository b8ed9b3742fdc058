#region Using

using System;
using System.Xml.Serialization;

#endregion

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Version details of the running application and its database, used to decide whether the
    /// database must be rebuilt or updated.
    /// </summary>
    public interface IApplicationProperties
    {
        /// <value>Version of the application.</value>
        string ApplicationVersion { get; set; }

        /// <value>Version of the database.</value>
        string DatabaseVersion { get; set; }

        /// <value>True if the database is near current.</value>
        bool IsDatabaseAvailable { get; set; }

        /// <summary>Compare the expected database version with the actual to determine
        /// if the database needs to be recreated.</summary>
        bool DatabaseNeedsToBeGenerated();

        /// <summary>Compare the expected database version with the actual to determine
        /// if the database needs to be updated.  This is not the same thing as
        /// whether a database needs to be upgraded; it means perform an upgrade
        /// if an upgrade is possible.</summary>
        bool DatabaseNeedsUpdate();
    }
}
