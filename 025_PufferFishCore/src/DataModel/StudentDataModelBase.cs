/*
 * Abstract implementation of IStudentDataModelBase; the protected constructor allows creation only
 * through subclasses.
 */
namespace PufferFish.Core.DataModel
{
    public abstract class StudentDataModelBase : IStudentDataModelBase
    {
        protected StudentDataModelBase()
        {
        }
    }
}
