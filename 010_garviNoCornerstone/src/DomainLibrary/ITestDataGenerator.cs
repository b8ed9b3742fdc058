/*
 * Contract for writing test data through a supplied persistence session.
 */
namespace garviNo.Cornerstone.DomainLibrary
{
    public interface ITestDataGenerator
    {
        void GenerateTestData(IPersistenceSession session);
    }
}
