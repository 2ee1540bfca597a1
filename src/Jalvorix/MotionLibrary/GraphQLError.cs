/*
 * Holds one GraphQL error message with optional source locations. FromString wraps plain text,
 * such as a transport failure, and leaves Locations null, so ToString prints only the message
 * line.
 */
namespace Jalvorix.MotionLibrary
{
    class GraphQLError
    {
        public string Message { get; set; }
        public GraphQLLocation[] Locations { get; set; }

        public static GraphQLError FromString(string err)
        {
            return new GraphQLError { Message = err };
        }

        public override string ToString()
        {
            string res = "Message: " + Message + "\n";

            if (Locations != null)
            {
                foreach (var l in Locations)
                {
                    res += "Column: " + l.Column + ", Line: " + l.Line + "\n";
                }
            }

            return res;
        }
    }
}
