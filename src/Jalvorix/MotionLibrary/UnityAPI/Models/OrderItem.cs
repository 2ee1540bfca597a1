/*
 * One line of an Order: the item's external ID and the quantity ordered.
 */
namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    internal class OrderItem:IGenesisModel {

        public string itemExtId;
        public long quantity;

        public override string ToString() {
            return $"Item external ID: {itemExtId} (quantity: {quantity})";
        }

    }
}
