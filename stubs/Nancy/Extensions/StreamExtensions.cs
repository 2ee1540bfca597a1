// Stand-in for Nancy 1.x's Nancy.Extensions stream helper: reads a request body as text.
using System.IO;
using System.Text;

namespace Nancy.Extensions
{
    public static class StreamExtensions
    {
        public static string AsString(this Stream stream)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
                return reader.ReadToEnd();
        }
    }
}
