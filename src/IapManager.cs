/*
 * Sets up Unity IAP for products listed in the `android` array, starts purchases by array index,
 * and reacts when a purchase is processed. The store controller and extension provider are static
 * and are only set in OnInitialized. IsInitialized needs both, so buying and restoring do nothing
 * but log until that callback has run. When a processed purchase matches a listed id, the manager
 * posts UPDATE_IS_BUY_NO_ADS and hides the banner. It repeats both one real-time second later and
 * then invokes that item's UnityEvent. Restoring is attempted only on Apple platforms.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class IapManager : MonoBehaviour, IStoreListener
{
    public static IapManager Instance { get; set; }

    [Serializable]
    public struct IapItem
    {
        public string id;
        public ProductType productType;
        public UnityEvent OnPurchaseSuccess;
    }

    public string publicKey;
    public IapItem[] android;
    public IapItem[] ios;

    /// <summary>
    /// Static, so the first instance survives scene loads and any later copy destroys itself in
    /// Awake.
    /// </summary>
    static bool created = false;
    bool isCoinCar;

    /// <summary>
    /// These two references stay null from launch until OnInitialized, and are cleared again on
    /// quit.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    private static Action<bool> bps;


    void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = GetComponent<IapManager>();

    }

    // Use this for initialization
    void Start()
    {
       

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Each `android` entry is registered under its own id, mapped to the Google Play store, and
    /// the public key is set on the Google Play configuration.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            Debug.Log("init return");
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < android.Length; i++)
        {
            builder.AddProduct(android[i].id, android[i].productType, new IDs { { android[i].id, "GooglePlay" } });
        }

       
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(publicKey);
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        Debug.Log("m_StoreExtensionProvider : " + (!(m_StoreController == null)));
        Debug.Log("m_StoreExtensionProvider : " + !(m_StoreExtensionProvider == null));
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /*-----------------------------------------------------  Buy Function  ---------------------------------------------------------*/

    public void BuyNOADS(int index)
    {
        // The index is used directly into `android`; an index outside the array throws
        // IndexOutOfRangeException.
        BuyProductID(android[index].id);
    }

    /// <summary>
    /// The purchase is only started here; its outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
           Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // `result` reports whether the restore request itself succeeded; restored purchases,
            // if any, come back through ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                if (result)
                {
                    Debug.Log("****************\t\t\tRestore Successsss\t\t\t****************");
                }
                else
                {
                    Debug.Log("****************\t\t\tRestore Failedddddd\t\t\t****************");
                }
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// The only place both references are set, which is what makes IsInitialized true.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// The references stay null, so later buy and restore calls log that purchasing is not
    /// initialized.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }
    /// <summary>
    /// The id check below also posts the no-ads event and hides the banner on a match, before the
    /// item's event is invoked. Complete is returned whether or not an id matches, so the store
    /// treats the purchase as finished either way.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {

        Debug.Log("구매 과정 입 니 다.");
        for (int i = 0; i < android.Length; i++)
        {
            if (isMyProductIdEqualsPurchaseProductDefId(android[i].id, args))
            {
                android[i].OnPurchaseSuccess.Invoke();
                return PurchaseProcessingResult.Complete;
            }
        }
        Debug.Log("PURCHASE FAILED");
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Beyond comparing ordinal ids, a match posts the event, hides the banner and starts Buy.
    /// </summary>
    bool isMyProductIdEqualsPurchaseProductDefId(string myProductId, PurchaseEventArgs args)
    {
        Debug.Log("성 공 이 전.");
        if (String.Equals(args.purchasedProduct.definition.id, myProductId, StringComparison.Ordinal))
        {
            //ADS off 시켜 줄 장소
            Debug.Log("성 공 입 니 다.");
            M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.UPDATE_IS_BUY_NO_ADS, this, true);
			ADSManager.Instance.HideBanner();

            StartCoroutine(Buy());
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// A real-time wait still ends while Time.timeScale is zero, so the repeat happens even when
    /// the game is paused.
    /// </summary>
    public IEnumerator Buy()
    {
        yield return new WaitForSecondsRealtime(1);
        M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.UPDATE_IS_BUY_NO_ADS, this, true);
        ADSManager.Instance.HideBanner();
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed : " + failureReason.ToString());
    }

    /// <summary>
    /// Clears the static references so IsInitialized reads false after quitting.
    /// </summary>
    void OnApplicationQuit()
    {
        m_StoreController = null;
        m_StoreExtensionProvider = null;
    }


}
