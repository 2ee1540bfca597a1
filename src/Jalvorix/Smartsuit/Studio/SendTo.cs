namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Names the suit a command goes to: SendTo.Only(actor).RequestRawData().
    /// </summary>
    public static class SendTo
    {
        public static global::Jalvorix.Smartsuit.Smartsuit Only(global::Jalvorix.Smartsuit.Smartsuit actor)
        {
            return actor;
        }

        public static global::Jalvorix.Smartsuit.Smartsuit Smartsuit(global::Jalvorix.Smartsuit.Smartsuit actor)
        {
            return actor;
        }
    }
}
