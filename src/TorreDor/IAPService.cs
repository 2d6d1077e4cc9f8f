/*
 * Wraps Unity Purchasing for the game. InitProducts collects product identifiers from the injected
 * pricing lists, registers each one as a consumable and starts store initialization, retrying a
 * failed initialization a limited number of times. When the store reports a purchase,
 * ProcessPurchase keeps it pending and sends the receipt to the Pitaya service for server
 * validation. The response status then decides whether the transaction is confirmed, retried or
 * reported through the public callbacks, and each outcome is pushed to the server log; a success
 * is also tracked with AppsFlyer and Tapjoy. The m_PurchaseInProgress flag is shared by
 * PurchaseProduct, FinishTransaction and OnPurchaseFailed, so a new purchase can only start after
 * the previous one has been finished or has failed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using strange.extensions.mediation.impl;
using AppsFlyerSDK;
using Facebook.Unity;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Pitaya.Services;
using System.Collections;
using TapjoyUnity;

namespace TorreDor
{
    /// <summary>
    /// Acts as a store listener and as a scene-surviving singleton: Awake publishes the component
    /// through Instance and marks its GameObject DontDestroyOnLoad.
    /// </summary>
    public class IAPService : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Assigned in Awake, so if several IAPService components wake, the one that wakes last is
        /// the instance.
        /// </summary>
        private static IAPService _instance;
        public static IAPService Instance { get { return _instance; } }


        /// <summary>
        /// Stays true until PurchaseProduct is first called. While it is true, invalid, failed,
        /// pending-elsewhere and give-up notices raise no UI callbacks, so purchases the store
        /// delivers before the player has bought anything in this session stay silent.
        /// </summary>
        private bool isInitGame = true;
        private IStoreController m_Controller;                          // The Unity Purchasing system.
        private IExtensionProvider m_Extensions;                        // The store-specific Purchasing subsystems.
        /// <summary>
        /// Set when a purchase is initiated. Cleared by FinishTransaction and by every
        /// OnPurchaseFailed call.
        /// </summary>
        private bool m_PurchaseInProgress;
        /// <summary>
        /// Guards against registering the same identifier with the builder twice. PurchaseProduct
        /// checks it, but only to log an unknown identifier.
        /// </summary>
        private List<string> _requestProductIDs = new List<string> { };
        /// <summary>
        /// Rebuilt on every successful initialization, and holds only products the store marks as
        /// available to purchase.
        /// </summary>
        private List<ProductData> _localProductData = new List<ProductData> { };
        /// <summary>
        /// Extra initialization attempts left. Nothing resets it, so the service gets three retries
        /// over its whole life.
        /// </summary>
        private int retryTimes = 3;

        private StandardPurchasingModule module;
        private ConfigurationBuilder builder;
        public System.Action OnPurchaseInProgressCallback;
        public System.Action OnInitializeProductsFailedCallback;
        public System.Action OnPurchaseDisconnectCallback;
        public System.Action<string> OnPurchaseInvalidCallback;
        public System.Action OnPurchaseFaildCallback;
        public System.Action OnRefreshProductsCallback;
        public System.Action<string> OnValidateReceiptOKCallback;
        public System.Action<string> OnValidateReceiptInvalidCallback;
        public System.Action<string> OnValidateReceiptErrorCallback;

        /// <summary>
        /// Has no Inject attribute, so it must be assigned from outside. It is dispatched with the
        /// product identifier after the server accepts a receipt.
        /// </summary>
        public PurchaseFinishedSignal purchaseFinishedSignal { private get; set; }

        [Inject]
        public IPricing pricing { get; set; }

        [Inject]
        public IPitayaService pitayaService { get; set; }

        /// <summary>
        /// Maps a product identifier to its pricing entry, which is used to report the price in
        /// yen. The first entry seen wins, in the order firstPackages, packages, discountPackages.
        /// </summary>
        private Dictionary<string, CurrencyPackage> configProductDic = new Dictionary<string, CurrencyPackage>();
        void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }


        private void OnDestory()
        {

        }

        #region init

        private void InitModuleBuilder()
        {
            // Created once and then reused, so products added by later InitProducts calls pile up
            // on the same builder.
            if (module == null || builder == null)
            {
                module = StandardPurchasingModule.Instance();
                builder = ConfigurationBuilder.Instance(module);
            }
        }

        private CurrencyPackage GetConfigProduct(string productID)
        {
            CurrencyPackage package = null;
            configProductDic.TryGetValue(productID, out package);
            return package;
        }

        /// <summary>
        /// Requires pricing to be injected. It fills the builder and configProductDic from the
        /// three package lists, then starts initialization.
        /// </summary>
        public void InitProducts()
        {
            InitModuleBuilder();
            // An exception part way through stops registering the remaining packages, but
            // initialization below still runs with whatever was already added.
            try
            {
                string prpductID = "";
                CurrencyPackage configProduct = null;
                IList<CurrencyPackage> firstPackages = pricing.firstPackages;
                for (int i = 0; i < firstPackages.Count; i++)
                {
                    configProduct = firstPackages[i];
                    prpductID = configProduct.productIdentifier;
                    AddProductID(prpductID);

                    // A duplicate identifier keeps the package from the list read earlier, for
                    // example firstPackages over packages.
                    if (!configProductDic.ContainsKey(prpductID))
                        configProductDic[prpductID] = configProduct;
                }

                IList<CurrencyPackage> packages = pricing.packages;
                for (int i = 0; i < packages.Count; i++)
                {
                    configProduct = packages[i];
                    prpductID = configProduct.productIdentifier;
                    AddProductID(prpductID);

                    if (!configProductDic.ContainsKey(prpductID))
                        configProductDic[prpductID] = configProduct;
                }

                IList<CurrencyPackage> discountPackages = pricing.discountPackages;
                for (int i = 0; i < discountPackages.Count; i++)
                {
                    configProduct = discountPackages[i];
                    prpductID = configProduct.productIdentifier;
                    AddProductID(prpductID);

                    if (!configProductDic.ContainsKey(prpductID))
                        configProductDic[prpductID] = configProduct;
                }
            }
            catch (System.Exception)
            {
                Debug.LogError("Init IAP request produt id Error");
            }

            // Runs even after a failure above, so the store still initializes with the identifiers
            // that were registered.
            RefreshProducts();
        }

        private void AddProductID(string productID)
        {
            if (!_requestProductIDs.Contains(productID))
            {
                _requestProductIDs.Add(productID);
                // Every product is registered as Consumable, whatever it is configured as.
                builder.AddProduct(productID, ProductType.Consumable);
            }
        }

        public void RefreshProducts()
        {
            // The builder is null until InitProducts has run, so calling this earlier does
            // nothing.
            if (builder != null)
            {
                UnityPurchasing.Initialize(this, builder);
            }
        }
        #endregion

        #region Implement Interface IStoreListener
        /// <summary>
        /// Called by Unity Purchasing on success. It stores the controller that PurchaseProduct,
        /// GetProductByID and FinishTransaction all depend on.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.            
            m_Controller = controller;
            m_Extensions = extensions;
            // Cleared first, so a repeated initialization replaces the list instead of appending
            // to it.
            _localProductData.Clear();
            if (m_Controller != null)
            {
                foreach (var product in m_Controller.products.all)
                {
                    if (product.availableToPurchase)
                    {
                        ProductData productData = new ProductData();
                        productData.productID = product.definition.id;
                        productData.isoCurrencyCode = product.metadata.isoCurrencyCode;
                        productData.localizedTitle = product.metadata.localizedTitle;
                        productData.localizedPrice = product.metadata.localizedPrice;
                        productData.localizedPriceString = product.metadata.localizedPriceString;
                        _localProductData.Add(productData);
                    }
                }
            }

            // Listeners get this call only after _localProductData has been rebuilt.
            if (OnRefreshProductsCallback != null)
                OnRefreshProductsCallback();
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Starting from 3, the store can be initialized up to four times in total. Only the
            // last failure is logged and reaches OnInitializeProductsFailedCallback.
            if (retryTimes > 0)
            {
                retryTimes--;
                this.RefreshProducts();
            }
            else
            {
                Debug.LogError("Billing failed to initialize! Reason is " + error.ToString());

                switch (error)
                {
                    case InitializationFailureReason.AppNotKnown:
                        Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                        break;
                    case InitializationFailureReason.PurchasingUnavailable:
                        Debug.LogError("Billing disabled!");
                        break;
                    case InitializationFailureReason.NoProductsAvailable:
                        Debug.LogError("No products available for purchase!");
                        break;
                }

                if (OnInitializeProductsFailedCallback != null)
                    OnInitializeProductsFailedCallback();
            }
        }

        public Product GetProductByID(string id)
        {
            // Requires a finished initialization, because m_Controller is null until OnInitialized
            // runs.
            return m_Controller.products.WithID(id);
        }

        /// <summary>
        /// 获取本地数据显示
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ProductData GetLocalProductDataByID(string id)
        {
            // Searches the cached list in order and returns null when no product matches the
            // identifier.
            List<ProductData> list = this.GetAllLocalProductData();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (id == list[i].productID)
                        return list[i];
                }
            }
            return null;
        }

        public List<ProductData> GetAllLocalProductData()
        {
            return _localProductData;
        }
        #endregion

        public void PurchaseProduct(string productID)
        {
            // From here on, purchase outcomes are reported to the UI callbacks.
            isInitGame = false;
            // An unknown identifier is only logged, and the purchase is still attempted below.
            if (!_requestProductIDs.Contains(productID))
            {
                Debug.LogError("IAP Error PurchaseProduct has no productId " + productID);
            }

            // There are three cases. If the store is connected and idle, the purchase starts. If a
            // purchase is already running, the in-progress callback fires. If there is no
            // controller, the disconnect callback fires.
            if (!m_PurchaseInProgress && m_Controller != null)
            {
                m_PurchaseInProgress = true;
                m_Controller.InitiatePurchase(productID);
            }
            else if (m_PurchaseInProgress && m_Controller != null)
            {
                if (OnPurchaseInProgressCallback != null)
                    OnPurchaseInProgressCallback();
            }
            else
            {
                if (OnPurchaseDisconnectCallback != null)
                    OnPurchaseDisconnectCallback();
            }
        }

        /// <summary>
        /// Called by the store for each purchased or restored transaction.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            string transactionID = e.purchasedProduct.transactionID;
            string receipt = e.purchasedProduct.receipt;
            // Without a transaction identifier or a receipt, nothing can be validated. Returning
            // Complete lets the store close the transaction at once.
            if (string.IsNullOrEmpty(transactionID) || string.IsNullOrEmpty(receipt))
            {
                if (!isInitGame)
                {
                    if (OnPurchaseInvalidCallback != null)
                        OnPurchaseInvalidCallback(string.IsNullOrEmpty(transactionID) ? "" : transactionID);
                }

                return PurchaseProcessingResult.Complete;
            }

            ValidateReceipt(e);
            // Pending keeps the transaction open until FinishTransaction confirms it after the
            // server replies.
            return PurchaseProcessingResult.Pending;
        }

        private void ShowFAQ()
        {

        }

        private void ValidateReceipt(PurchaseEventArgs e)
        {
            // Without the service, the transaction stays pending and m_PurchaseInProgress stays
            // set.
            if (pitayaService == null)
                return;

            // Stays empty on platforms other than Android and iOS, and on Android stores other
            // than Google Play.
            string platformStr = "";
            if (Application.platform == RuntimePlatform.Android)
            {
                if (module.androidStore == AndroidStore.GooglePlay)
                    platformStr = "GooglePlay";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                platformStr = "AppStore";
            }
            pitayaService.ValidateReceipt(e.purchasedProduct.definition.id, e.purchasedProduct.transactionID, e.purchasedProduct.receipt, platformStr, delegate (Dictionary<string, string> responseHeaders, string responseBody)
            {
                // A negative code means the headers were empty, had no STATUS entry or had a
                // status line with fewer than three parts. In that case the transaction is neither
                // confirmed nor retried.
                int responseCode = GetResponseCode(responseHeaders);
                if (responseCode < 0)
                {
                    Debug.LogError("IAPService responseCode < 0 " + responseCode);
                    return;
                }

                try
                {
                    // 200 accepts the receipt, 405 marks it invalid, 407 marks it as an error and
                    // 408 confirms it silently. Every other code is retried.
                    switch (responseCode)
                    {
                        case 200:
                            FinishTransaction(e.purchasedProduct);
                            //商品の発注
                            if (purchaseFinishedSignal != null)
                                purchaseFinishedSignal.Dispatch(e.purchasedProduct.definition.id);
                            // Used only as a fallback price when the product has no pricing entry.
                            decimal value = e.purchasedProduct.metadata.localizedPrice;
                            value = Math.Round(value, 2);
                            if (OnValidateReceiptOKCallback != null)
                                OnValidateReceiptOKCallback(e.purchasedProduct.definition.id);
                            try
                            {
                                PitayaUserIDData loginData = pitayaService.GetPitayaUserIDData();
                                string user_id = "";
                                if (loginData != null && !string.IsNullOrEmpty(loginData.user_id))
                                {
                                    user_id = loginData.user_id;
                                }
                                CurrencyPackage package = GetConfigProduct(e.purchasedProduct.definition.id);
                                Dictionary<string, string> contentDicPay = new Dictionary<string, string>();
                                contentDicPay["type"] = "pay";
                                contentDicPay["result"] = "SUCCESS";
                                contentDicPay["product_id"] = e.purchasedProduct.definition.id;
                                contentDicPay["order_id"] = e.purchasedProduct.transactionID;
                                contentDicPay["sbs_user_id"] = user_id;
                                // For example, a package with priceJPYen 120 reports "120". A
                                // product without a package reports its rounded store price
                                // instead.
                                float price = package != null ? package.priceJPYen : (float)value;
                                string priceStr = package != null ? package.priceJPYen.ToString() : value.ToString();
                                contentDicPay["price"] = priceStr;
                                pitayaService.pushLog(contentDicPay);
                                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                                eventValues.Add("af_revenue", priceStr);
                                eventValues.Add("af_content_id", e.purchasedProduct.definition.id);
                                // The currency is always sent as JPY.
                                eventValues.Add("af_currency", "JPY");
                                eventValues.Add("af_quantity", "1");
                                AppsFlyer.trackRichEvent("af_purchase", eventValues);
                                if (Tapjoy.IsConnected)
                                {
                                    Tapjoy.TrackPurchase(e.purchasedProduct.definition.id, "JPY", price);
                                }
                            }
                            catch (Exception)
                            {
                                Debug.LogError("PushLog Error IAPService Validate OK product ID " + e.purchasedProduct.definition.id + " Transaction id is " + e.purchasedProduct.transactionID);
                            }
                            break;
                        // The transaction is confirmed so the store stops redelivering it, but it
                        // is logged as a FAILURE.
                        case 405:
                            FinishTransaction(e.purchasedProduct);
                            if (OnValidateReceiptInvalidCallback != null)
                                OnValidateReceiptInvalidCallback(e.purchasedProduct.transactionID);
                            try
                            {
                                PitayaUserIDData loginData = pitayaService.GetPitayaUserIDData();
                                string user_id = "";
                                if (loginData != null && !string.IsNullOrEmpty(loginData.user_id))
                                {
                                    user_id = loginData.user_id;
                                }
                                CurrencyPackage package = GetConfigProduct(e.purchasedProduct.definition.id);
                                Dictionary<string, string> contentDicPay = new Dictionary<string, string>();
                                contentDicPay["type"] = "pay";
                                contentDicPay["result"] = "FAILURE";
                                contentDicPay["product_id"] = e.purchasedProduct.definition.id;
                                contentDicPay["order_id"] = e.purchasedProduct.transactionID;
                                contentDicPay["sbs_user_id"] = user_id;
                                contentDicPay["price"] = package != null ? package.priceJPYen.ToString() : "";
                                pitayaService.pushLog(contentDicPay);

                            }
                            catch (Exception)
                            {
                                Debug.LogError("PushLog Error IAPService Validate Error product ID " + e.purchasedProduct.definition.id + " Transaction id is " + e.purchasedProduct.transactionID);
                            }
                            break;
                        // Handled like 405, except that the error callback fires instead of the
                        // invalid callback.
                        case 407:
                            FinishTransaction(e.purchasedProduct);
                            if (OnValidateReceiptErrorCallback != null)
                                OnValidateReceiptErrorCallback(e.purchasedProduct.transactionID);
                            try
                            {
                                PitayaUserIDData loginData = pitayaService.GetPitayaUserIDData();
                                string user_id = "";
                                if (loginData != null && !string.IsNullOrEmpty(loginData.user_id))
                                {
                                    user_id = loginData.user_id;
                                }
                                CurrencyPackage package = GetConfigProduct(e.purchasedProduct.definition.id);
                                Dictionary<string, string> contentDicPay = new Dictionary<string, string>();
                                contentDicPay["type"] = "pay";
                                contentDicPay["result"] = "FAILURE";
                                contentDicPay["product_id"] = e.purchasedProduct.definition.id;
                                contentDicPay["order_id"] = e.purchasedProduct.transactionID;
                                contentDicPay["sbs_user_id"] = user_id;
                                contentDicPay["price"] = package != null ? package.priceJPYen.ToString() : "";
                                pitayaService.pushLog(contentDicPay);
                            }
                            catch (Exception)
                            {
                                Debug.LogError("PushLog Error IAPService Validate Error product ID " + e.purchasedProduct.definition.id + " Transaction id is " + e.purchasedProduct.transactionID);
                            }
                            break;
                        // The transaction is confirmed with no callback and no log entry.
                        case 408:
                            FinishTransaction(e.purchasedProduct);
                            break;
                        default:
                            // An unparseable status line yields 0 from parseResponseCode, so it
                            // also ends up here.
                            RetryValidate(e);
                            Debug.LogError("PitayaError -> OnValidateReceiptCallback status = " + responseCode);
                            break;
                    }

                }
                catch (Exception exception)
                {
                    // An exception thrown by a callback or by FinishTransaction also leads to
                    // revalidation.
                    RetryValidate(e);
                    Debug.LogWarning("PitayaError -> API OnValidateReceiptCallback Error : " + exception);
                }
            });
        }



        /// <summary>
        /// retryCount is shared by all transactions. It starts at 0, so calls at 0 and 1 revalidate
        /// and the call at 2 gives up, which allows up to three server requests per receipt. When
        /// it gives up, the transaction stays pending and unconfirmed.
        /// </summary>
        private void RetryValidate(PurchaseEventArgs e)
        {
            if (retryCount >= 2)
            {
                if (!isInitGame)
                {
                    if (OnValidateReceiptErrorCallback != null)
                        OnValidateReceiptErrorCallback(e.purchasedProduct.transactionID);
                }

                // Reset so that the next receipt starts with a fresh retry budget.
                retryCount = 0;
                return;
            }

            retryCount++;

            ValidateReceipt(e);
        }

        private int retryCount;
        /// <summary>
        /// Returns -1 when the headers are null, empty or lack a STATUS entry. Otherwise it returns
        /// whatever parseResponseCode yields.
        /// </summary>
        private int GetResponseCode(Dictionary<string, string> responseHeaders)
        {
            int responseCode = -1;
            if (responseHeaders != null && responseHeaders.Count > 0)
            {
                if (!responseHeaders.ContainsKey("STATUS"))
                {
                    Debug.LogError("response headers has no STATUS. GET bucket headers is " + DecodeResponseHeaders(responseHeaders));
                    return responseCode;
                }
                responseCode = parseResponseCode(responseHeaders["STATUS"]);
            }
            return responseCode;
        }

        /// <summary>
        /// For example, "HTTP/1.1 200 OK" splits into three parts and yields 200. A line with fewer
        /// than three space-separated parts yields -1.
        /// </summary>
        public static int parseResponseCode(string statusLine)
        {
            int result = -1;
            string[] parts = statusLine.Split(new char[] { ' ' });
            if (parts.Length < 3)
            {
                Debug.LogError("invalid response status: " + statusLine);
            }
            else if (!int.TryParse(parts[1], out result))
            {
                // TryParse sets result to 0 on failure, so this path returns 0 rather than -1.
                Debug.LogError("invalid response code: " + parts[1]);
            }
            return result;
        }

        /// <summary>
        /// Builds a single line such as "STATUS=... | key=value | " for the log.
        /// </summary>
        public static string DecodeResponseHeaders(Dictionary<string, string> responseHeaders)
        {
            if (responseHeaders != null)
            {
                string result = "";
                foreach (string key in responseHeaders.Keys)
                {
                    result += key.ToString();
                    result += "=";
                    result += responseHeaders[key].ToString();
                    result += " | ";
                }
                return result;
            }
            return "responseHeaders is null";
        }

        /// <summary>
        /// Must run after initialization. It resets the validation retry counter, releases the
        /// purchase lock and tells the store the pending purchase is consumed.
        /// </summary>
        private void FinishTransaction(Product purchasedProduct)
        {
            retryCount = 0;
            m_PurchaseInProgress = false;
            m_Controller.ConfirmPendingPurchase(GetProductByID(purchasedProduct.definition.id));
        }

        public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
        {
            // A cancellation raises no UI callback and is only pushed to the server log.
            if (r == PurchaseFailureReason.UserCancelled)
            {
                try
                {
                    PitayaUserIDData loginData = pitayaService.GetPitayaUserIDData();
                    string user_id = "";
                    if (loginData != null && !string.IsNullOrEmpty(loginData.user_id))
                    {
                        user_id = loginData.user_id;
                    }
                    CurrencyPackage package = GetConfigProduct(item.definition.id);
                    Dictionary<string, string> contentDicPay = new Dictionary<string, string>();
                    contentDicPay["type"] = "pay";
                    contentDicPay["result"] = "CANCELLED";
                    contentDicPay["product_id"] = item.definition.id;
                    contentDicPay["order_id"] = item.transactionID;
                    contentDicPay["sbs_user_id"] = user_id;
                    contentDicPay["price"] = package != null ? package.priceJPYen.ToString() : "";
                    pitayaService.pushLog(contentDicPay);
                }
                catch (Exception)
                {
                    Debug.LogError("PushLog Error IAPService Cancel Error product ID " + item.definition.id + " Transaction id is " + item.transactionID);
                }
            }
            else if (r == PurchaseFailureReason.ExistingPurchasePending)
            {
                if (!isInitGame)
                {
                    if (OnPurchaseInProgressCallback != null)
                        OnPurchaseInProgressCallback();
                }
            }
            else if (r == PurchaseFailureReason.PaymentDeclined || r == PurchaseFailureReason.ProductUnavailable || r == PurchaseFailureReason.PurchasingUnavailable || r == PurchaseFailureReason.SignatureInvalid || r == PurchaseFailureReason.Unknown)
            {
                if (!isInitGame)
                {
                    if (OnPurchaseFaildCallback != null)
                        OnPurchaseFaildCallback();
                }

                Debug.LogError("OnPurchaseFailed " + r + " Product id is " + item.definition.id);
            }

            // Runs for every reason, so a failed purchase never blocks the next one.
            m_PurchaseInProgress = false;
        }
    }

    /// <summary>
    /// Holds a copy of the store metadata for one product, built in OnInitialized.
    /// </summary>
    public class ProductData
    {
        public string productID;
        public string localizedTitle;
        public string isoCurrencyCode;
        public Decimal localizedPrice;
        public string localizedPriceString;
    }
}
