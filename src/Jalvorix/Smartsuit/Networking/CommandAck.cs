namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>
    /// A suit's acknowledgement of a command: the command byte it answers (byte 2 of the reply).
    /// </summary>
    public struct CommandAck
    {
        public byte command;

        public static CommandAck Parse(byte[] data)
        {
            return new CommandAck { command = data != null && data.Length > 2 ? data[2] : (byte)0 };
        }
    }

    /// <summary>
    /// The value of a request that has no reply.
    /// </summary>
    public struct VoidCommand
    {
    }
}
