/*
 * Nancy bootstrapper for the command API. It registers the v1 module, the scene singletons and the
 * stored body profiles in the application container. The root path is resourcesPath plus "/web/",
 * and a "Static" directory is served from there. Enabling error traces means Nancy includes
 * exception details in its error output.
 */
using Nancy;
using Nancy.TinyIoc;
using Nancy.Conventions;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;
using UnityEngine;

public class StudioRestBootstrapper : DefaultNancyBootstrapper
{
    private readonly IApiKeyContainer keyProvider;

    public string resourcesPath;

    public StudioRestBootstrapper(IApiKeyContainer keyProvider, string resourcesPath)
    {
        Nancy.StaticConfiguration.DisableErrorTraces = false;

        this.keyProvider = keyProvider;
        this.resourcesPath = resourcesPath;
    }

    protected override IRootPathProvider RootPathProvider
    {
        get
        {
            // For example, resourcesPath "/app/StreamingAssets" gives the root
            // "/app/StreamingAssets/web/".
            return new SelfHostRootPathProvider(resourcesPath + "/web/");
        }
    }

    protected override void ConfigureApplicationContainer(TinyIoCContainer container)
    {
        container.Register(typeof(StudioRestAPIv1));
        // The singletons are read when the container is configured, so their Awake methods must
        // have run before the server starts, or null gets registered.
        container.Register(typeof(IActorsManager), ActorsManager.I);
        container.Register(typeof(IRecorder), SuitDataRecorder.I);
        container.Register(typeof(IExecutor), MainThread.I);
        container.Register(typeof(IApiKeyContainer), keyProvider);
        // Registered as a single instance, so the set command reads the profiles as stored when it
        // runs.
        container.Register(typeof(DataSourceBodyProfiles), StoreWarehouse.Get<StoreBodyModel>().profiles);
    }

    protected override void ConfigureConventions(NancyConventions nancyConventions)
    {
        // Requests under /Static are served from the Static folder below the root path.
        nancyConventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("Static", "Static"));

        base.ConfigureConventions(nancyConventions);
    }

    /// <summary>
    /// No per-request registrations; every dependency comes from the application container.
    /// </summary>
    protected override void ConfigureRequestContainer(TinyIoCContainer container, NancyContext context)
    {
    }
}
