/*
 * Keeps a local cart data source in step with a remote cart held by the API that `State` exposes,
 * and buys the cart's contents. Edits are applied to `_cart` first and then sent to the server.
 * Each server response can undo that edit: an add the server did not keep is removed again, and a
 * removal the server did not apply is restored. Checkout charges either the selected team or the
 * individual account. It sets the purchasing flag, raises the success or failure event and, on
 * success, reloads orders and then the cart and balance through `Init`.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Random = System.Random;
using Sirenix.OdinInspector;
using Studio.Scripts.Analytics;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using UnityEngine;
using DateTime = System.DateTime;

namespace Studio.Scripts.MotionLibrary.Functions
{
    [CreateAssetMenu(order = 100, fileName = "CartFunctions.asset", menuName = "Studio/Motion Library/Functions/Cart")]
    public class CartFunctions : SerializedScriptableObject, IInit
    {
        /// <summary>
        /// A null or empty value means the individual account is used for the balance and for
        /// checkout; otherwise the named team's are used.
        /// </summary>
        [SerializeField] private StringAlwaysRaiseVariable  _selectedTeam;
        /// <summary>
        /// Local copy of the cart, changed before server calls and corrected from their responses.
        /// </summary>
        [SerializeField] private MotionLibraryCartItemDataSource _cart;
        [SerializeField] private OrderFunctions _orderFunctions;
        [SerializeField] private MotionLibraryEntitlementDataSource _entitlements;
        [SerializeField] private IntVariable _lastPurchaseItemCount;
        [SerializeField] private BoolVariable _currentlyPurchasing;
        [SerializeField] private StudioEvent _successfulPurchasing;
        [SerializeField] private StudioEvent _unsuccessfulPurchasing;
        [SerializeField] private IStudioAnalytics _analytics;

        /// <summary>
        /// Resolved through `DependencyInitializer` on every access, so each call sees the store's
        /// current API.
        /// </summary>
        private static ApiState State => DependencyInitializer.Get<MotionLibraryStateStore>().Data.ApiState;

        /// <summary>
        /// Guard called by the entry points; inspector buttons pressed outside play mode get this
        /// exception instead of an API call.
        /// </summary>
        private static void Authorize()
        {
            if (!Application.isPlaying)
            {
                throw new UnityException("Enter play mode and try again");
            }
        }

        /// <summary>
        /// Replaces the local cart with the server's active cart, creating one if none exists, then
        /// loads the balance.
        /// </summary>
        public async Task Init()
        {
            Debug.Log("Syncing cart....");
            var (_, items) = await GetOrCreateCart();
            _cart.SyncWith(items);

            Debug.Log("Cart contains : " + _cart.Count + " itemsZ");

            if (!_selectedTeam.IsNullOrEmpty())
            {
                // The API value is divided by 100, so a returned 1250 becomes a balance of 12.5.
                _cart.CurrentBalance = (await State.JalvorixApi.GetTeamBalance(_selectedTeam.Value)) / 100.0f;
            }
            else
            {
                _cart.CurrentBalance = (await State.JalvorixApi.GetAccountBalance()) / 100.0f;
            }
        }
        
        /// <summary>
        /// Drops already-owned items from both carts; `RemoveItemFromCartInternal` may put an item
        /// back if the server still lists it.
        /// </summary>
        public async Task RemoveEntitlementsFromCart()
        {
            foreach (var item in _entitlements)
            {
                if(_cart.ContainsValue(item.AsValue()))
                {
                    _cart.RemoveValue(item.AsValue());
                    await RemoveItemFromCartInternal(item.itemId);
                }
            }
        }

        [Button]
        public async Task<(string, IEnumerable<CartItem>)> GetActiveCartInternal()
        {
            return await State.JalvorixApi.GetActiveCart();
        }

        [Button]
        public async Task<string> CreateCartInternal()
        {
            return await State.JalvorixApi.CreateCart();
        }

        /// <summary>
        /// Buys clips through a new cart rather than the active one, so the user's existing cart is
        /// not checked out.
        /// </summary>
        internal async Task CreateAndCheckout(IEnumerable<MotionLibraryClip> clips)
        {
            var cartId = await CreateCartInternal();

            foreach (var clip in clips)
            {
                // Owned clips are skipped because `AddItemToCartInternal` would throw for them;
                // `updateCart` is false since these clips were never added to `_cart`.
                if (!_entitlements.ContainsValue(clip.AsValue()))
                {
                    await AddItemToCartInternal(clip.ID, cartId, false);
                }
            }

            await CheckoutInternal(cartId);

            // After checkout the entitlements include the new purchases, so any of them still
            // sitting in the active cart are removed there.
            foreach (var item in _entitlements)
            {
                if (_cart.ContainsValue(item.AsValue()))
                {
                    _cart.RemoveValue(item.AsValue());
                    await RemoveItemFromCartInternal(item.itemId);
                }
            }
        }

        /// <summary>
        /// When no active cart id comes back, a new cart is created, but the item list from the
        /// first call is still returned.
        /// </summary>
        [Button]
        public async Task<(string, IEnumerable<CartItem>)> GetOrCreateCart()
        {
            Authorize();
            var (cartId, items) = await GetActiveCartInternal();
            if (string.IsNullOrEmpty(cartId))
            {
                cartId = await CreateCartInternal();
            }

            return (cartId, items);
        }

        private async Task AddItemToCartInternal(string itemId, string cartId, bool updateCart = true)
        {
            Authorize();

            // Adding an owned item throws before any server call.
            if (_entitlements.ContainsValue(itemId))
            {
                throw new UnityException("Item already exists");
            }

            var items = await State.JalvorixApi.AddItemToCart(cartId, itemId, _selectedTeam.Value);

            // The response is the server's cart; if it lacks the item, the optimistic local add is
            // rolled back.
            if (updateCart && !items.Any(i => i.ID == itemId))
            {
                _cart.RemoveValue(itemId);
            }
        }

        /// <summary>
        /// Adds the clip locally and reports it before the server confirms; the server call uses
        /// the active cart id without creating one.
        /// </summary>
        public async void AddItemToCart(GameObject item)
        {
            Authorize();
            var clip = item.GetComponentInParentPerformance<IDataViewEntry<MotionLibraryClip>>()?.Value;
            if (clip is not null)
            {
                _cart.Add(new CartItem(clip.ID, clip.PriceUSD, clip.Title, clip.OrganizationId));
                _analytics.TrackMotionLibraryAddClipToCart();
                var (cartId, _) = await GetActiveCartInternal();
                await AddItemToCartInternal(clip.ID, cartId);
            }
        }

        /// <summary>
        /// A removal the server did not apply shows up as the item still in the response, and it is
        /// re-added locally.
        /// </summary>
        private async Task RemoveItemFromCartInternal(string itemId)
        {
            Authorize();
            var (cartId, _) = await GetOrCreateCart();
            var items = await State.JalvorixApi.RemoveItemFromCart(cartId, itemId);
            var itemToAddBack = items.FirstOrDefault(i => i.ID == itemId);
            if (itemToAddBack != null)
            {
                _cart.Add(itemToAddBack);
            }
        }

        /// <summary>
        /// The GameObject may sit under either a clip entry or a cart-item entry; the clip lookup
        /// is tried first. The server removal is started without awaiting it, so this returns
        /// before the response arrives.
        /// </summary>
        public void RemoveItemFromCart(GameObject item)
        {
            Authorize();
            var clip = item.GetComponentInParentPerformance<IDataViewEntry<MotionLibraryClip>>()?.Value;
            if (clip is not null)
            {
                _cart.RemoveValue(clip.ID);
                _analytics.TrackMotionLibraryRemoveClipFromCart();
                RemoveItemFromCartInternal(clip.ID);
                return;
            }
            
            var cartItem = item.GetComponentInParentPerformance<IDataViewEntry<CartItem>>()?.Value;
            if (cartItem is not null)
            {
                _cart.RemoveValue(cartItem.ID);
                _analytics.TrackMotionLibraryRemoveClipFromCart();
                RemoveItemFromCartInternal(cartItem.ID);
                return;
            }

            Debug.LogError($"Can't find item to remove in {item.name}");
        }

        public void RemoveFromCart(GameObject item)
        {
            RemoveItemFromCart(item);
        }

        [Button]
        public async void EmptyCart()
        {
            Authorize();
            var (cartId, _) = await GetOrCreateCart();
            var items = await State.JalvorixApi.EmptyCart(cartId);
            // The local cart is replaced with what the server returns after emptying.
            _cart.SyncWith(items);
        }

        [Button]
        public async void Checkout()
        {
            Authorize();
            // Analytics are taken from the local cart before checkout, since a successful checkout
            // reloads the cart.
            ReportCheckout();
            var (cartId, _) = await GetOrCreateCart();
            await CheckoutInternal(cartId);
        }

        private void ReportCheckout()
        {
            var cartAnalytics = new CartAnalytics();

            foreach (var item in _cart)
            {
                cartAnalytics.items.Add(new CartItemAnalytics()
                {
                    price = item.Price,
                    clipId = item.ID,
                });
            }
            
            _analytics.TrackMotionLibraryCartPanelCheckout(cartAnalytics);
        }

        private async Task CheckoutInternal(string cartId)
        {
            Authorize();
            // The flag is reset on both the success and the failure path, so listeners never stay
            // in the purchasing state after this returns.
            _currentlyPurchasing.Value = true;
            
            try
            {
                if (_selectedTeam.IsNullOrEmpty())
                {
                    await State.JalvorixApi.CheckoutCartIndividual(cartId);
                }
                else
                {
                    await State.JalvorixApi.CheckoutCartTeam(_selectedTeam.Value, cartId);
                }

                _currentlyPurchasing.Value = false;
                _successfulPurchasing.Raise();
                // Orders are refreshed before the cart; `Init` then fetches or creates the next
                // active cart and reloads the balance.
                await _orderFunctions.Init();
                await Init(); // reinitialize cart
            }
            catch(Exception e)
            {
                _currentlyPurchasing.Value = false;
                _unsuccessfulPurchasing.Raise();
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Checks out the active cart directly, without the purchasing flag, the events or the
        /// reload that `CheckoutInternal` performs.
        /// </summary>
        public async void AddSelectedItemsAndCheckout()
        {
            Authorize();
            var (cartId, _) = await GetOrCreateCart();

            if (_selectedTeam.IsNullOrEmpty())
            {
                await State.JalvorixApi.CheckoutCartIndividual(cartId);
            }
            else
            {
                await State.JalvorixApi.CheckoutCartTeam(_selectedTeam.Value, cartId);
            }
        }
    }
}
