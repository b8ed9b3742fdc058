using System;
using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Members that do not depend on the entity type, so code can work with any repository without
    /// knowing T.
    /// </summary>
    public interface IEntityRepository
    {
        /// <summary>
        /// So we can add the table name to the exception information for ConstraintExceptions
        /// </summary>
        string TableName { get; }

        /// <summary>
        /// As we are routinely writing logic to do data migration from external systems, we may find that we know the original 
        /// unique id,
        /// </summary>
        /// <param name="origId">The original Id</param>
        /// <param name="newId">The new Id</param>
        void ChangeEntityId(Guid origId, Guid newId);

        /// <summary>
        /// A list of foreign key fields (table & columns) that refer to this repository's entities.  That is, a dictionary of table
        /// names to columns in that table which refers to records in this repository's table.
        /// </summary>
        /// <returns></returns>
        Dictionary<string, List<string>> GetAssociations();
    }
}
