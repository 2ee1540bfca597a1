/*
 * Two fire modes; ALWAYS is value 0 and so the default.
 */
namespace Studio.Scripts.Definitions
{
    public enum FireMode
    {
        ALWAYS,
        PLAYBACK_ACTORS
    }
}
