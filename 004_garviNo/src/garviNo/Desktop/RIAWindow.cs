/*
 * Enumerates four values; Main is first and so is the default value.
 */
namespace garviNo.Desktop
{
    public enum RIAWindow
    {
        Main,
        Admin,
        ExamViewReader,
        ConstructedResponseSharedDisplay,
    }
}
