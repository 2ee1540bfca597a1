// Stand-in for Nancy 1.x's NancyModule: routes with literal paths per HTTP method, an After pipeline and file views.
using System;
using System.Collections.Generic;
using System.IO;

namespace Nancy
{
    public abstract class NancyModule
    {
        internal readonly List<Route> Routes = new List<Route>();

        /// <summary>
        /// Only GET and POST route builders exist here, while Nancy's modules also offer Put,
        /// Delete, Patch, Head and Options and a Before pipeline.
        /// </summary>
        protected NancyModule()
        {
            Get = new RouteBuilder("GET", this);
            Post = new RouteBuilder("POST", this);
            After = new AfterPipeline();
            View = new ViewRenderer(this);
        }

        public RouteBuilder Get { get; private set; }

        public RouteBuilder Post { get; private set; }

        public AfterPipeline After { get; private set; }

        public ViewRenderer View { get; private set; }

        public Request Request
        {
            get { return Context == null ? null : Context.Request; }
        }

        internal NancyContext Context { get; set; }

        internal string RootPath { get; set; }
    }

    internal class Route
    {
        public string Method;
        public string Path;
        public Func<dynamic, dynamic> Action;
    }

    public class RouteBuilder
    {
        private readonly string method;
        private readonly NancyModule module;

        public RouteBuilder(string method, NancyModule module)
        {
            this.method = method;
            this.module = module;
        }

        public Func<dynamic, dynamic> this[string path]
        {
            set
            {
                module.Routes.Add(new Route { Method = method, Path = NancyEngine.NormalisePath(path), Action = value });
            }
        }
    }

    public class AfterPipeline
    {
        internal readonly List<Action<NancyContext>> Items = new List<Action<NancyContext>>();

        public void AddItemToEndOfPipeline(Action<NancyContext> item)
        {
            Items.Add(item);
        }

        internal void Invoke(NancyContext context)
        {
            foreach (var item in Items)
                item(context);
        }
    }

    /// <summary>
    /// Answers with the view file, found under the root path, as it is.
    /// </summary>
    public class ViewRenderer
    {
        private readonly NancyModule module;

        public ViewRenderer(NancyModule module)
        {
            this.module = module;
        }

        public Response this[string viewName]
        {
            get
            {
                var file = Path.Combine(module.RootPath ?? "", viewName);
                if (!File.Exists(file))
                    throw new FileNotFoundException("View not found: " + viewName, file);
                return NancyEngine.FileResponse(file);
            }
        }
    }
}
