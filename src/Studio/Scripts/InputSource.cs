/*
 * Input kinds, where Smartsuit is an alias equal to Suit (0).
 */
namespace Studio.Scripts
{
    public enum InputSource
    {
        Suit,
        Face,
        Tracker,
        Prop,
        RemoteControl,
        Smartsuit = Suit,
    }
}
