/*
 * The kinds of outgoing message; ConnectionManager sends channel text as Normal.
 */
namespace dIRca.Data
{
    public enum SendType
    {
        Normal,
        Action,
        Notice,
        Version,
        VersionResult
    }
}
