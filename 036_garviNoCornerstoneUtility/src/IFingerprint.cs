/*
 * Exposes one read-only fingerprint string, with no setter for callers.
 */
namespace garviNo.Cornerstone.Utility
{
    public interface IFingerprint
    {
        string FingerprintValue { get; }
    }
}
