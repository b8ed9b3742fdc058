// Stand-in for Spinnaker.Core.SpinnakerLogLevel (outside MVVM-to-HTML library): the levels of the library's own log.
namespace Spinnaker.Core
{
    public enum SpinnakerLogLevel
    {
        TRACE,
        DEBUG,
        INFORMATION,
        WARNING,
        ERROR,
        Info = INFORMATION
    }
}
