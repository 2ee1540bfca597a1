/*
 * Supplies the key that the REST API puts into its route paths.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface IApiKeyContainer
    {
        string GetApiKey();
    }
}
