namespace PufferFish.Core.DataModel
{
    /// <summary>
    /// Marks the student data model that serves the mobile student application.
    /// </summary>
    public interface IStudentDataModelBase
    {
    }
}
