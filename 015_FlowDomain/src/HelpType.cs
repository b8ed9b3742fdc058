/*
 * Names two help areas: Main (0) and StudentManagement (1).
 */
namespace FlowDomain
{
    public enum HelpType
    {
        Main,
        StudentManagement
    }
}
