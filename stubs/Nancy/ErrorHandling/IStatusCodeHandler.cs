// Stand-in for Nancy 1.x's IStatusCodeHandler: the host finds implementations in the loaded assemblies and lets them rewrite a reply.
namespace Nancy.ErrorHandling
{
    public interface IStatusCodeHandler
    {
        bool HandlesStatusCode(HttpStatusCode statusCode, NancyContext context);

        void Handle(HttpStatusCode statusCode, NancyContext context);
    }
}
