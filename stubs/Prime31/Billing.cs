// Stand-in for the Prime31 Google billing plug-in (IAP, GoogleIAB, GoogleIABManager): billing is supported,
// every purchase answers unpaid and the inventory is empty, except for products a test marks paid itself
// through IAP.testSetPaid. Every answer comes on the next frame (UnityEngine.EngineLoop.Later).
using System;
using System.Collections.Generic;

namespace Prime31 {
    public class IAPProduct {
        public string productId { get; private set; }
        public string title { get; private set; }
        public string price { get; private set; }
        public string currencyCode { get; private set; }

        internal IAPProduct(string productId, string title, string price, string currencyCode) {
            this.productId = productId;
            this.title = title;
            this.price = price;
            this.currencyCode = currencyCode;
        }
    }

    public class GooglePurchase {
        public string productId { get; private set; }

        internal GooglePurchase(string productId) {
            this.productId = productId;
        }
    }

    public class GoogleSkuInfo {
        public string productId { get; private set; }

        internal GoogleSkuInfo(string productId) {
            this.productId = productId;
        }
    }

    public static class GoogleIABManager {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported() {
            Action h = billingSupportedEvent;
            if (h != null) h();
        }

        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
            Action<List<GooglePurchase>, List<GoogleSkuInfo>> h = queryInventorySucceededEvent;
            if (h != null) h(purchases, skus);
        }

        internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) {
            Action<GooglePurchase> h = consumePurchaseSucceededEvent;
            if (h != null) h(purchase);
        }

        internal static void RaiseConsumePurchaseFailed(string error) {
            Action<string> h = consumePurchaseFailedEvent;
            if (h != null) h(error);
        }

        // Events this stand-in never raises need no clearing.
        internal static void ClearSubscribers() {
            billingSupportedEvent = null;
            queryInventorySucceededEvent = null;
            consumePurchaseSucceededEvent = null;
            consumePurchaseFailedEvent = null;
        }
    }

    public static class GoogleIAB {
        /// <summary>
        /// Next frame: consumePurchaseSucceededEvent for a product a test marked paid (it stays paid),
        /// consumePurchaseFailedEvent for any other.
        /// </summary>
        public static void consumeProduct(string s) {
            bool paid = IAP.IsPaid(s);
            UnityEngine.EngineLoop.Later(() => {
                if (paid)
                    GoogleIABManager.RaiseConsumePurchaseSucceeded(new GooglePurchase(s));
                else
                    GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + s);
            });
        }
    }

    public static class IAP {
        private static readonly List<string> paid = new List<string>();
        private static readonly Dictionary<string, IAPProduct> infos = new Dictionary<string, IAPProduct>();

        /// <summary>Next frame: billingSupportedEvent.</summary>
        public static void init(string androidPublicKey) {
            UnityEngine.EngineLoop.Later(GoogleIABManager.RaiseBillingSupported);
        }

        /// <summary>
        /// Next frame: queryInventorySucceededEvent (purchases = the products marked paid, one sku per
        /// requested id), then the handler with one product per distinct requested id (Android ids;
        /// the iOS ones if those are null). Titles, prices and currency codes are empty unless set by
        /// testSetProductInfo.
        /// </summary>
        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler) {
            string[] ids = androidSkus ?? iosProductIdentifiers ?? new string[0];
            List<IAPProduct> products = new List<IAPProduct>();
            List<GoogleSkuInfo> skus = new List<GoogleSkuInfo>();
            HashSet<string> seen = new HashSet<string>();
            foreach (string id in ids) {
                if (id == null || !seen.Add(id))
                    continue;
                IAPProduct info;
                products.Add(infos.TryGetValue(id, out info) ? info : new IAPProduct(id, string.Empty, string.Empty, string.Empty));
                skus.Add(new GoogleSkuInfo(id));
            }
            List<GooglePurchase> purchases = androidPurchasedItems;

            UnityEngine.EngineLoop.Later(() => {
                GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skus);
                if (completionHandler != null)
                    completionHandler(products);
            });
        }

        /// <summary>Next frame: handler(true, productId) if a test marked it paid, else handler(false, error).</summary>
        public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler) {
            Purchase(productId, completionHandler);
        }

        /// <summary>Next frame: handler(true, productId) if a test marked it paid, else handler(false, error).</summary>
        public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler) {
            Purchase(productId, completionHandler);
        }

        /// <summary>A new list of the products marked paid (empty unless a test marked some).</summary>
        public static List<GooglePurchase> androidPurchasedItems {
            get {
                List<GooglePurchase> result = new List<GooglePurchase>();
                foreach (string id in paid)
                    result.Add(new GooglePurchase(id));
                return result;
            }
        }

        // ---- test hooks ----

        /// <summary>Test hook: purchases of this product succeed and it appears in the inventory.</summary>
        public static void testSetPaid(string productId) {
            if (!paid.Contains(productId))
                paid.Add(productId);
        }

        /// <summary>Test hook: the title, price and currency code requestProductData returns for this product.</summary>
        public static void testSetProductInfo(string productId, string title, string price, string currencyCode) {
            infos[productId] = new IAPProduct(productId, title, price, currencyCode);
        }

        /// <summary>Test hook: forgets paid products and product infos, and drops every GoogleIABManager subscriber.</summary>
        public static void ResetForTests() {
            paid.Clear();
            infos.Clear();
            GoogleIABManager.ClearSubscribers();
        }

        internal static bool IsPaid(string productId) {
            return productId != null && paid.Contains(productId);
        }

        private static void Purchase(string productId, Action<bool, string> completionHandler) {
            bool ok = IsPaid(productId);
            UnityEngine.EngineLoop.Later(() => {
                if (completionHandler != null)
                    completionHandler(ok, ok ? productId : "Purchase not paid: " + productId);
            });
        }
    }
}
