/*
 * Declares the callback shape for a unit of work that runs against a single persistence session.
 */
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.DomainLibrary
{
    public class SessionWork
    {
        public delegate void DoTransactedWork( IPersistenceSession session );
    }
}
