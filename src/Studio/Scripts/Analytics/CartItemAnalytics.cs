/*
 * Carries one cart entry: a clip id, a publisher id and a price.
 */
namespace Studio.Scripts.Analytics
{
    public class CartItemAnalytics
    {
        public string clipId;
        public string publisherId;
        public float price;
    }
}
