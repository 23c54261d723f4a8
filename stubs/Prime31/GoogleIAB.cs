// Stand-in for Prime31's Google billing plug-in (GoogleIAB and the events of GoogleIABManager) and the
// billing service behind it. Answers at once. A purchase fails as unpaid unless the host sets paid.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GoogleIABManager
    {
        public static event Action<List<GooglePurchase>, List<string>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent;

        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<string> skus)
        {
            if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
        }

        internal static void QueryInventoryFailed(string error)
        {
            if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
        }

        internal static void PurchaseSucceeded(GooglePurchase purchase)
        {
            if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
        }

        internal static void PurchaseFailed(string error)
        {
            if (purchaseFailedEvent != null) purchaseFailedEvent(error);
        }
    }

    public class GoogleIAB
    {
        // Set by a test or the start to let the billing service take the payment.
        public static bool paid = false;

        static bool m_started = false;
        static int m_order_seq = 0;

        /// <summary>
        /// The key is ignored here. Prime31 uses it to verify purchase signatures.
        /// </summary>
        public static void init(string public_key)
        {
            m_started = true;
        }

        public static bool isBillingSupported()
        {
            return m_started;
        }

        public static void queryInventory(string[] skus)
        {
            if (!m_started)
            {
                GoogleIABManager.QueryInventoryFailed("billing not started");
                return;
            }
            GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(), new List<string>(skus));
        }

        public static void purchaseProduct(string sku, string developer_payload)
        {
            if (!paid)
            {
                GoogleIABManager.PurchaseFailed("Purchase failed: " + sku + " was not paid");
                return;
            }
            m_order_seq++;
            GoogleIABManager.PurchaseSucceeded(new GooglePurchase(new Dictionary<string, object>()
            {
                {"productId", sku},
                {"orderId", "GPA.0000-" + m_order_seq},
                {"purchaseToken", Guid.NewGuid().ToString("N")},
                {"packageName", "com.city.game"}
            }));
        }
    }
}
