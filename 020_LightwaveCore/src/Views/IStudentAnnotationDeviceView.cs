/*
 * Holds a student's region, presenter flag, multi-user name and lock state, and is told when the
 * session ends.
 */
namespace Lightwave.Core.Views
{
    public interface IStudentAnnotationDeviceView
    {
        MultiUserRegion Region { get; set; }
        bool IsPresenter { get; set; }
        string MultiUserName { get; set; }
        bool IsAnnotationLocked { get; set; }
        void HandleMultiUserSessionEnded();
    }
}
