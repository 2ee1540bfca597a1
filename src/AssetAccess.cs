/// <summary>
/// Maps an asset's access level to the strings the UI shows for it: ToolTip gives hover text and
/// ButtonText gives the button label. Both switch on Level and fall back to "Unavailable" for None
/// and any unlisted value. ButtonText has no OwnerRequired case, so that level gets "Unavailable"
/// as its label while its tooltip explains the owner rule. ToolTip returns an empty string whenever
/// guiEnabled is false, whatever the level.
/// </summary>
class AssetAccess
{
    internal enum Level
    {
        None,
        DownloadFree,
        DownloadPurchased,
        ConvertToPremium,
        AddToCart,
        Checkout,
        OwnerRequired
    }
    internal enum Context
    {
        OrderHistory,
        Library,
        Preview,
        Thumbnail
    }
    internal static string ToolTip(Level level, bool guiEnabled = true)
    {
        if(!guiEnabled)
        {
            return "";
        }
        switch(level) {
            case Level.AddToCart:
                return "Add to cart";
            case Level.Checkout:
                return "Checkout Order";
            case Level.ConvertToPremium:
                return "Premium Subscription Required";
            case Level.DownloadFree:
                return "Download Free Asset";
            case Level.DownloadPurchased:
                return "Download Purchased Asset";
            case Level.OwnerRequired:
                return "You need to be an owner to purchase assets";
            default:
                return "Unavailable";
        }
    }
    internal static string ButtonText(Level level)
    {
        switch(level) {
            case Level.AddToCart:
                return "Add to cart";
            case Level.Checkout:
                return "Checkout";
            case Level.ConvertToPremium:
                return "Premium Subscription Required";
            case Level.DownloadFree:
                return "Download for Free";
            case Level.DownloadPurchased:
                return "Download";
            default:
                return "Unavailable";
        }
    }
}
