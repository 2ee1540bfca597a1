/*
 * Holds one API key string, set at construction, and returns it unchanged from every GetApiKey
 * call.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public class ApiKeyContainer : IApiKeyContainer
    {
        string Key { get; set; }

        public ApiKeyContainer(string key)
        {
            Key = key;
        }

        public string GetApiKey()
        {
            return Key;
        }
    }
}
