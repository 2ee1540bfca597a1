/*
 * Holds the session's account data (memberships, organizations, merchant orders, entitlements,
 * currency and remote plugin version) and derives access decisions from it. Organizations and
 * CurrentMerchantOrders bump a counter on every assignment, so readers can spot a replaced list by
 * comparing counters instead of contents. IsPremiumUser, CurrentUserRole and IsAssetPurchased feed
 * GetAccessLevel, which maps a clip and a context to an AssetAccess.Level. The constructor builds
 * the JalvorixApi client from the Env registered in DependencyInitializer, and Reset clears the
 * account lists and the current organization.
 */
using System;
using Jalvorix.MotionLibrary;
using System.Collections.Generic;
using Jalvorix.MotionLibrary.UnityAPI.Models;
using Order = Jalvorix.MotionLibrary.UnityAPI.Models.Order;
using static Currency;
using UnityEngine.Pool;
using Jalvorix.MotionLibrary;

internal class ApiState : IModel
{
    private List<Organization> organizations;
    /// <summary>
    /// Incremented by each Organizations assignment, including the null from Reset, while editing
    /// the list in place leaves it unchanged. Example: a reader that saw 3 and now sees 4 knows the
    /// list was reassigned.
    /// </summary>
    private int organizationUpdateCounter;

    private List<Order> currentMerchantOrders;
    private int merchantOrdersCounter;

    private CurrencyType currentCurrency;

    /// <summary>
    /// IsPremiumUser and IsPremiumOrg count a membership as premium only when its name equals one
    /// of these two.
    /// </summary>
    private const string PremiumSubMonthly = "jalvorix-motion-library-premium-monthly";
    private const string PremiumSubYearly = "jalvorix-motion-library-premium-yearly";

    private SemanticVersion remotePluginVersion;
    
    public System.Action RemotePluginVersionUpdated;

    internal JalvorixApi JalvorixApi { get; }
    public List<Membership> Memberships { get; set; }
    
    public List<Organization> Organizations
    {
        get => organizations;
        set
        {
            organizations = value;
            organizationUpdateCounter++;
        }
    }

    public int OrganizationsUpdateCounter => organizationUpdateCounter;
    public Organization CurrentOrganization { get; set; }

    public UserRole.RoleType CurrentUserRole
    {
        get
        {
            // Without a current organization the role is FreemiumUser; otherwise
            // UserRole.GetRoleType maps the organization's role string.
            var role = UserRole.RoleType.FreemiumUser;
            if (CurrentOrganization != null)
            {
                role = UserRole.GetRoleType(CurrentOrganization.role);
            }

            return role;
        }
    }


    public List<Order> CurrentMerchantOrders
    {
        get => currentMerchantOrders;
        set
        {
            currentMerchantOrders = value;
            merchantOrdersCounter++;
        }
    }

    public List<string> CurrentMerchantEntitlements { get; set; }
    public int MerchantOrderUpdateCounter => merchantOrdersCounter;
    public int TotalMerchantOrders { get; set; }

    public CurrencyType CurrentCurrency
    {
        get => currentCurrency;
        set
        {
            currentCurrency = value;
            prefs.SaveSelectedCurrency(currentCurrency);
        }
    }

    public bool IsPremiumUser
    {
        get
        {
            if (Memberships != null)
            {
                // True once any membership matches either premium name, whatever its organization;
                // a null list gives false.
                foreach (var one in Memberships)
                {
                    if (one.name == PremiumSubMonthly || one.name == PremiumSubYearly)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    

    public bool IsPremiumOrg(string orgId)
    {
        if (Memberships != null)
        {
            // Only the first membership with a matching orgId decides the result. Example: entries
            // [orgA basic, orgA premium-monthly] give false for orgA.
            foreach (var one in Memberships)
            {
                if (one.orgId == orgId)
                {
                    return one.name == PremiumSubMonthly || one.name == PremiumSubYearly;
                }
            }
        }

        return false;
    }


    internal bool IsAssetPurchased(string id)
    {
        if (CurrentMerchantEntitlements == null || CurrentMerchantEntitlements.Count == 0)
            return false;

        return CurrentMerchantEntitlements.Contains(id);
    }


    internal AssetAccess.Level GetAccessLevel(MotionLibraryClip clip, AssetAccess.Context context)
    {
        // In the library context only premium users get access: purchased clips download, an owner
        // can check out the rest, and anyone else gets None.
        if (context == AssetAccess.Context.Library)
        {
            if (!IsPremiumUser)
            {
                return AssetAccess.Level.None;
            }

            if (IsAssetPurchased(clip.ID))
            {
                return AssetAccess.Level.DownloadPurchased;
            }

            if (CurrentUserRole == UserRole.RoleType.Owner)
            {
                return AssetAccess.Level.Checkout;
            }

            return AssetAccess.Level.None;
        }
        
        // Free clips download directly unless the user is a premium owner, who sees
        // DownloadPurchased or AddToCart instead.
        if (clip.IsFree)
        {
            if (!IsPremiumUser || CurrentUserRole != UserRole.RoleType.Owner)
            {
                return AssetAccess.Level.DownloadFree;
            }
                
            if (IsAssetPurchased(clip.ID))
            {
                return AssetAccess.Level.DownloadPurchased;
            }
            return AssetAccess.Level.AddToCart;
        }

        // For paid clips, a premium user who owns the entitlement downloads it, a non-premium user
        // is offered ConvertToPremium, and a premium user without it gets AddToCart whatever the
        // role.
        if (IsPremiumUser && IsAssetPurchased(clip.ID))
        {
            return AssetAccess.Level.DownloadPurchased;
        }

        if (!IsPremiumUser)
        {
            return AssetAccess.Level.ConvertToPremium;
        }

        return AssetAccess.Level.AddToCart;
    }
    
    
    public SemanticVersion RemotePluginVersion
    {
        get => remotePluginVersion;
        // Raises RemotePluginVersionUpdated on every assignment, even when the value is the same.
        set
        {
            remotePluginVersion = value;
            RemotePluginVersionUpdated?.Invoke();
        }
    }

    private MotionLibraryPreferences prefs;
    public ApiState()
    {
        // Env must be registered with DependencyInitializer before construction; its Domain
        // becomes the API endpoint.
        var env = (Env)DependencyInitializer.Get(typeof(Env));
        JalvorixApi = new JalvorixApi(env.Domain);
    }

    internal void Reset()
    {
        // Organizations goes through its setter and bumps the counter; merchant orders, totals,
        // currency and remote version are left as they are.
        Memberships = null;
        Organizations = null;
        CurrentOrganization = null;
        CurrentMerchantEntitlements = null;
    }
}
