// Stand-in for Nancy 1.x's Response, HttpStatusCode, Request and NancyContext: the reply a route builds and the host writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Nancy
{
    /// <summary>
    /// Only four codes are named here, while Nancy's enum lists the full HTTP set, so a cast from
    /// any other number gives an unnamed value.
    /// </summary>
    public enum HttpStatusCode
    {
        OK = 200,
        NotFound = 404,
        NotAcceptable = 406,
        InternalServerError = 500
    }

    public class Response
    {
        public Response()
        {
            StatusCode = HttpStatusCode.OK;
            ContentType = "text/html";
            Contents = stream => { };
            Headers = new Dictionary<string, string>();
        }

        public HttpStatusCode StatusCode { get; set; }

        public string ContentType { get; set; }

        public Action<Stream> Contents { get; set; }

        public IDictionary<string, string> Headers { get; set; }

        public static implicit operator Response(string contents)
        {
            var bytes = Encoding.UTF8.GetBytes(contents ?? "");
            return new Response
            {
                ContentType = "text/html; charset=utf-8",
                Contents = stream => stream.Write(bytes, 0, bytes.Length)
            };
        }
    }

    public static class ResponseExtensions
    {
        public static Response WithHeader(this Response response, string header, string value)
        {
            response.Headers[header] = value;
            return response;
        }
    }

    public class Request
    {
        public Request(string method, string path, Stream body)
        {
            Method = method;
            Path = path;
            Body = body;
        }

        public string Method { get; private set; }

        public string Path { get; private set; }

        public Stream Body { get; private set; }
    }

    public class NancyContext
    {
        public Request Request { get; set; }

        public Response Response { get; set; }
    }
}
