/*
 * Subscribes once to the Google billing events, then forwards inventory, purchase and failure
 * results to whichever public callbacks are set. Product id, gem count and price are matched by
 * index across three parallel arrays, so an entry's position ties them together. The sku list from
 * the last successful inventory query decides whether the product list counts as valid.
 */
using System;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// The game's glue to Google billing (Prime31): product table, inventory and purchases.
/// </summary>
public class IapUtil
{
    const string PUBLIC_KEY = "city-google-play-public-key";

    // The gem packs and the subscription: product id, gems, price in USD.
    public static string[] m_real_product_id = { "com.city.gem100", "com.city.gem500", "com.city.gem1100",
        "com.city.gem2500", "com.city.gem3750", "com.city.gem7500", "com.city.gem18000", "com.city.monthcard" };
    /// <summary>
    /// Index i here and in m_prices belongs to m_real_product_id[i], so a new product has to be
    /// added to all three arrays at the same place.
    /// </summary>
    static int[] m_gems = { 100, 500, 1100, 2500, 3750, 7500, 18000, 300 };
    static float[] m_prices = { 0.99f, 4.99f, 9.99f, 19.99f, 29.99f, 49.99f, 99.99f, 4.99f };
    const string SUBSCRIPTION_ID = "com.city.monthcard";

    public static Action<List<object>, List<object>> receivedEventCallBack;
    public static Action<string> receivedFailEventCallBack;
    public static Action<object> purchaseSuccessCallBack;
    public static Action<string> purchaseFailedCallBack;

    static List<string> m_product_list;
    static bool m_listening = false;

    public static void Init()
    {
        // The flag keeps repeated Init calls from adding the handlers again, which would deliver
        // each event more than once; the billing init still runs on every call.
        if (!m_listening)
        {
            m_listening = true;
            GoogleIABManager.queryInventorySucceededEvent += OnInventory;
            GoogleIABManager.queryInventoryFailedEvent += OnInventoryFailed;
            GoogleIABManager.purchaseSucceededEvent += OnPurchased;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
        }
        GoogleIAB.init(PUBLIC_KEY);
        IOSPurchaseHelper.RequestIapProductList();
    }

    public static bool IsProductListValid()
    {
        return m_product_list != null && m_product_list.Count > 0;
    }

    public static void Purchase(string product_id, string payload)
    {
        GoogleIAB.purchaseProduct(product_id, payload);
    }

    public static int GetGemByProductId(string product_id)
    {
        int i = Array.IndexOf(m_real_product_id, product_id);
        // An unknown id gives 0; for example, com.city.gem500 is index 1, which gives 500.
        return i < 0 ? 0 : m_gems[i];
    }

    public static float RealGemsToPrice(int gem_num)
    {
        // The lookup is by gem count, so 500 gives 4.99; a count that is not in the table gives 0.
        int i = Array.IndexOf(m_gems, gem_num);
        return i < 0 ? 0 : m_prices[i];
    }

    public static bool IsSubScriptProduct(string product_id)
    {
        return product_id == SUBSCRIPTION_ID;
    }

    static void OnInventory(List<GooglePurchase> purchases, List<string> skus)
    {
        // This list is kept for IsProductListValid, which needs at least one sku in it.
        m_product_list = skus;
        IOSPurchaseHelper.RequestIapProdectListSuc();
        if (receivedEventCallBack != null)
            receivedEventCallBack(new List<object>(purchases), new List<object>(skus));
    }

    static void OnInventoryFailed(string error)
    {
        if (receivedFailEventCallBack != null)
            receivedFailEventCallBack(error);
    }

    static void OnPurchased(GooglePurchase purchase)
    {
        if (purchaseSuccessCallBack != null)
            purchaseSuccessCallBack(purchase);
    }

    static void OnPurchaseFailed(string error)
    {
        if (purchaseFailedCallBack != null)
            purchaseFailedCallBack(error);
    }
}
