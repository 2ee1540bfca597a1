/*
 * Stores the selected currency and the cart's item IDs in PlayerPrefs, with keys scoped per user.
 * Key appends the ID from the user ID delegate to a fixed prefix, so each user ID gets its own
 * entries. Every save is flushed immediately, and every load falls back to a default when nothing
 * is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.MotionLibrary
{
    class MotionLibraryPreferences
    {
        public delegate string UserIdDelegate();
        UserIdDelegate userIdDelegate;

        const string SELECTED_CURRENCY_KEY = "MoLibCurrency";
        const string CART_ITEM_IDS_KEY = "MoLibCartItems";

        public MotionLibraryPreferences(UserIdDelegate userIdDelegate)
        {
            this.userIdDelegate = userIdDelegate;
        }

        string Key(Preference pref)
        {
            // A null delegate or null ID gives the bare prefix, which all callers without an ID
            // share. For example, ID 42 gives MoLibCurrency42.
            string userId = userIdDelegate?.Invoke() ?? "";

            switch (pref)
            {
                case Preference.SELECTED_CURRENCY:
                    return SELECTED_CURRENCY_KEY + userId;
                case Preference.CART_ITEM_IDS:
                    return CART_ITEM_IDS_KEY + userId;
                default:
                    return null;
            }
        }

        public void SaveSelectedCurrency(Currency.CurrencyType currency)
        {
            MLDebug.Log("Saving " + Key(Preference.SELECTED_CURRENCY) + " = " + Currency.GetCurrencyCode(currency));
            PlayerPrefs.SetString(Key(Preference.SELECTED_CURRENCY), Currency.GetCurrencyCode(currency));
            // Save writes to disk now rather than waiting for application quit.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A missing key reads as an empty string, which maps to USD.
        /// </summary>
        public Currency.CurrencyType LoadSelectedCurrency()
        {
            MLDebug.Log("Loading key: " + Key(Preference.SELECTED_CURRENCY));
            string savedCurrency = PlayerPrefs.GetString(Key(Preference.SELECTED_CURRENCY));
            MLDebug.LogWarning("Loaded " + savedCurrency);

            if (string.IsNullOrEmpty(savedCurrency))
            {
                return Currency.CurrencyType.USD;
            }
            else
            {
                return Currency.GetCurrencyType(savedCurrency);
            }
        }

        public void SaveCartItemIds(List<string> itemIds)
        {
            MLDebug.Log("Saving " + Key(Preference.CART_ITEM_IDS));
            // Items are joined with commas. An empty list saves an empty string, which
            // LoadCartItemIds returns as null.
            PlayerPrefs.SetString(Key(Preference.CART_ITEM_IDS), string.Join(",", itemIds));
            PlayerPrefs.Save();
        }

        public List<string> LoadCartItemIds()
        {
            MLDebug.Log("Loading key: " + Key(Preference.CART_ITEM_IDS));
            string cart = PlayerPrefs.GetString(Key(Preference.CART_ITEM_IDS));

            // Returns null rather than an empty list when nothing is stored, so callers must check
            // for null.
            if (string.IsNullOrEmpty(cart))
            {
                return null;
            }
            else
            {
                return cart.Split(',').ToList();
            }
        }

        enum Preference
        {
            SELECTED_CURRENCY, CART_ITEM_IDS
        }
    }
}
