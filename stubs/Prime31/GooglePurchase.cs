// Stand-in for Prime31's Google billing plug-in: a purchase as the store reports it.
using System.Collections.Generic;

namespace Prime31
{
    /// <summary>
    /// Prime31's purchase also carries signature and purchaseState.
    /// </summary>
    public class GooglePurchase
    {
        public string productId;
        public string orderId;
        public string purchaseToken;
        public string packageName;

        public GooglePurchase(Dictionary<string, object> dict)
        {
            productId = Read(dict, "productId");
            orderId = Read(dict, "orderId");
            purchaseToken = Read(dict, "purchaseToken");
            packageName = Read(dict, "packageName");
        }

        static string Read(Dictionary<string, object> dict, string key)
        {
            object value;
            return dict.TryGetValue(key, out value) ? value as string : null;
        }
    }
}
