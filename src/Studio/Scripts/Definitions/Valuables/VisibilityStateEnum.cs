/*
 * Visibility levels INVISIBLE 0, GHOST 1, VISIBLE 2, stored as int.
 */
namespace Studio.Scripts.Definitions.Valuables
{
    public enum VisibilityStateEnum: int
    {
        INVISIBLE = 0,
        GHOST = 1,
        VISIBLE = 2
    }
}
