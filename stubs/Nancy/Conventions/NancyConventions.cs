// Stand-in for Nancy 1.x's NancyConventions and StaticContentConventionBuilder: files under the root path served for a request path prefix.
using System;
using System.Collections.Generic;
using System.IO;

namespace Nancy.Conventions
{
    public class NancyConventions
    {
        public NancyConventions()
        {
            StaticContentsConventions = new List<Func<NancyContext, string, Response>>();
        }

        /// <summary>
        /// Each convention gets the request and the root path, and answers with a file or null.
        /// </summary>
        public IList<Func<NancyContext, string, Response>> StaticContentsConventions { get; set; }
    }

    public static class StaticContentConventionBuilder
    {
        public static Func<NancyContext, string, Response> AddDirectory(string requestedPath, string contentPath)
        {
            var prefix = "/" + requestedPath.Trim('/') + "/";
            return (context, rootPath) =>
            {
                var path = context.Request.Path;
                if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return null;
                var directory = Path.GetFullPath(Path.Combine(rootPath, contentPath.Trim('/')));
                var file = Path.GetFullPath(Path.Combine(directory, path.Substring(prefix.Length)));
                if (!file.StartsWith(directory + Path.DirectorySeparatorChar) || !File.Exists(file))
                    return null;
                return NancyEngine.FileResponse(file);
            };
        }
    }
}
