// Part of the Nancy 1.x stand-in: turns a request into a reply (static files, module routes, After pipeline, status code handlers).
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using Nancy.ErrorHandling;

namespace Nancy
{
    internal class NancyEngine
    {
        private readonly DefaultNancyBootstrapper bootstrapper;
        private readonly List<Type> moduleTypes;
        private readonly List<IStatusCodeHandler> statusCodeHandlers;

        public NancyEngine(DefaultNancyBootstrapper bootstrapper)
        {
            this.bootstrapper = bootstrapper;
            bootstrapper.Initialise();
            // Modules and status code handlers are found in the loaded assemblies, as Nancy does.
            moduleTypes = FindTypes(typeof(NancyModule));
            statusCodeHandlers = FindTypes(typeof(IStatusCodeHandler))
                .Select(t => (IStatusCodeHandler)bootstrapper.ApplicationContainer.Resolve(t))
                .ToList();
        }

        public NancyContext HandleRequest(Request request)
        {
            var context = new NancyContext { Request = request };
            try
            {
                context.Response = ServeStatic(context) ?? Route(context);
            }
            catch (Exception e)
            {
                // Any exception becomes a bare 500 text reply here, while Nancy first runs the
                // application's OnError pipeline, whose result may replace that reply.
                var text = StaticConfiguration.DisableErrorTraces ? "Internal server error." : e.ToString();
                context.Response = text;
                context.Response.StatusCode = HttpStatusCode.InternalServerError;
            }
            var handler = statusCodeHandlers.FirstOrDefault(h => h.HandlesStatusCode(context.Response.StatusCode, context));
            if (handler != null)
                handler.Handle(context.Response.StatusCode, context);
            return context;
        }

        private Response ServeStatic(NancyContext context)
        {
            var rootPath = bootstrapper.RootPath.GetRootPath();
            foreach (var convention in bootstrapper.Conventions.StaticContentsConventions)
            {
                var response = convention(context, rootPath);
                if (response != null)
                    return response;
            }
            return null;
        }

        private Response Route(NancyContext context)
        {
            var container = bootstrapper.CreateRequestContainer(context);
            var path = NormalisePath(context.Request.Path);
            foreach (var type in moduleTypes)
            {
                var module = (NancyModule)container.Resolve(type);
                // The first module with an exact path match answers, in the order reflection found
                // the types, while Nancy scores the routes of all modules and picks the
                // best-matching pattern.
                var route = module.Routes.FirstOrDefault(r => r.Method == context.Request.Method && r.Path == path);
                if (route == null)
                    continue;
                module.Context = context;
                module.RootPath = bootstrapper.RootPath.GetRootPath();
                // Routes are literal paths, so there are no captured parameters to hand on.
                object result = route.Action(new ExpandoObject());
                context.Response = result as Response ?? (Response)Convert.ToString(result);
                // Only this module's After pipeline runs here, while Nancy also runs the module's
                // Before hooks and the application-wide Before and After pipelines.
                module.After.Invoke(context);
                return context.Response;
            }
            Response notFound = "The requested resource was not found.";
            notFound.StatusCode = HttpStatusCode.NotFound;
            return notFound;
        }

        internal static string NormalisePath(string path)
        {
            return "/" + (path ?? "").Trim('/');
        }

        internal static Response FileResponse(string file)
        {
            return new Response
            {
                ContentType = ContentTypeOf(file),
                Contents = stream =>
                {
                    using (var input = File.OpenRead(file))
                        input.CopyTo(stream);
                }
            };
        }

        private static string ContentTypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".html":
                case ".htm":
                    return "text/html";
                case ".css":
                    return "text/css";
                case ".js":
                    return "application/javascript";
                case ".json":
                    return "application/json";
                case ".png":
                    return "image/png";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".svg":
                    return "image/svg+xml";
                default:
                    return "application/octet-stream";
            }
        }

        private static List<Type> FindTypes(Type baseType)
        {
            var self = typeof(NancyEngine).Assembly;
            var found = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only this assembly and those built against it can hold modules or handlers.
                if (assembly.IsDynamic || assembly != self && !assembly.GetReferencedAssemblies().Any(a => a.Name == self.GetName().Name))
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                found.AddRange(types.Where(t => t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t)));
            }
            return found;
        }
    }
}
