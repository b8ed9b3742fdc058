/*
 * Kinds of screenshot capture, with Unknown as the default zero value.
 */
namespace FlowDomain
{
    public enum FlowScreenShotType
    {
        Unknown,                //!< unknown
        FullScreenShot,
        PartialScreenShot,
        FreeFormScreenShot,
    }
}
