/*
 * Holds the shopping cart state, created as a new ShoppingCartState in the constructor; Save does
 * no work.
 */
namespace Jalvorix.MotionLibrary
{
    [StoreInjectable(true)]
    internal class CartStore : Store<ShoppingCartState>
    {
        public CartStore()
        {
            Data = new ShoppingCartState();
        }
        public override void Save()
        {
        }

    }

}
