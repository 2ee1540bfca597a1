/*
 * Holds the list of orders, which starts empty; Save does no work, and Data can be replaced only
 * by subclasses.
 */
using System.Collections.Generic;

namespace Jalvorix.MotionLibrary
{
    [StoreInjectable(true)]
    internal class PurchasesStore : Store<List<Order>>
    {
        public PurchasesStore()
        {
            Data = new List<Order>();
        }
        public override void Save()
        {

        }
    }
}
