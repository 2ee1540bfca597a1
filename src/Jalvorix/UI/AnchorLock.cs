/*
 * Edge an element is locked to: top, bottom, left or right.
 */
namespace Jalvorix.UI {
public enum AnchorLock {
    TOP,
    BOTTOM,
    LEFT,
    RIGHT
}
}
