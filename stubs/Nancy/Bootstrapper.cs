// Stand-in for Nancy 1.x's DefaultNancyBootstrapper, IRootPathProvider and StaticConfiguration: builds the container and conventions a host serves with.
using System;
using Nancy.Conventions;
using Nancy.TinyIoc;

namespace Nancy
{
    public interface IRootPathProvider
    {
        string GetRootPath();
    }

    public static class StaticConfiguration
    {
        /// <summary>
        /// When false, the host's own 500 reply carries the exception.
        /// </summary>
        public static bool DisableErrorTraces { get; set; }
    }

    public class DefaultNancyBootstrapper
    {
        internal TinyIoCContainer ApplicationContainer { get; private set; }

        internal NancyConventions Conventions { get; private set; }

        internal IRootPathProvider RootPath { get; private set; }

        protected virtual IRootPathProvider RootPathProvider
        {
            get { return new CurrentDirectoryRootPathProvider(); }
        }

        /// <summary>
        /// This is empty in this stub, so nothing is registered unless an override does it, while
        /// Nancy's DefaultNancyBootstrapper auto-registers the types of the loaded assemblies here.
        /// </summary>
        protected virtual void ConfigureApplicationContainer(TinyIoCContainer container)
        {
        }

        protected virtual void ConfigureConventions(NancyConventions nancyConventions)
        {
        }

        protected virtual void ConfigureRequestContainer(TinyIoCContainer container, NancyContext context)
        {
        }

        internal void Initialise()
        {
            RootPath = RootPathProvider;
            ApplicationContainer = new TinyIoCContainer();
            ApplicationContainer.Register(typeof(IRootPathProvider), RootPath);
            ConfigureApplicationContainer(ApplicationContainer);
            Conventions = new NancyConventions();
            ConfigureConventions(Conventions);
        }

        internal TinyIoCContainer CreateRequestContainer(NancyContext context)
        {
            var container = new TinyIoCContainer(ApplicationContainer);
            ConfigureRequestContainer(container, context);
            return container;
        }

        private class CurrentDirectoryRootPathProvider : IRootPathProvider
        {
            public string GetRootPath()
            {
                return Environment.CurrentDirectory;
            }
        }
    }
}
