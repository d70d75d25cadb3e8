/*
 * Sells four consumable coin packs through Unity IAP and credits the coins when the store reports
 * a purchase. Start registers the four product IDs once, and the store controller that
 * OnInitialized hands back is kept in static fields that every instance shares. A UI button calls
 * BuyCoins, which maps the button's name to a product ID and asks the controller to start the
 * purchase. ProcessPurchase then adds the coins, saves them, sends the new total through
 * NotificationManager, and plays the coin effects.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using DG.Tweening;

public class Purchaser : MonoBehaviour, IStoreListener
{



    /// <summary>
    /// Static so that the store stays initialized when this component is destroyed and created
    /// again, for example on a scene reload.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Assigned in Awake, so when more than one Purchaser exists, the one that woke last is the
    /// Instance.
    /// </summary>
    public static Purchaser Instance;
    public static readonly string coins100 = "co_099";
    public static readonly string coins300 = "co_199";
    public static readonly string coins500 = "co_399";
    public static readonly string coins1000 = "co_799";
    public Transform coinAnimationPos;

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // Skips setup when an earlier instance already finished initializing; after a failed
        // initialization the field is still null, so the next Start tries again.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

    }
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(coins100, ProductType.Consumable);
        builder.AddProduct(coins300, ProductType.Consumable);
        builder.AddProduct(coins500, ProductType.Consumable);
        builder.AddProduct(coins1000, ProductType.Consumable);
        // Initialization is asynchronous: the store later calls OnInitialized or
        // OnInitializeFailed on this object, and purchases are refused until then.
        UnityPurchasing.Initialize(this, builder);
    }
    private bool IsInitialized()
    {
        // Both fields are set together only in OnInitialized, so this turns true once that
        // callback has run.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    public void BuyCoins(RectTransform button_Pos)
    {

        // The button's own transform is saved before the purchase starts.
        coinAnimationPos = button_Pos.transform;
         // The match is on the button GameObject's exact name, so renaming a button in the scene
         // sends it to the default branch, which only logs a message.
         switch (button_Pos.name)
        {
            case "100Coins":
                Debug.Log("100 coins buying init");
                BuyProductID(coins100);
                break;
            case "300Coins":
                Debug.Log("200 coins buying init");
                BuyProductID(coins300);
                break;
            case "500Coins":
                Debug.Log("500 coins buying init");
                BuyProductID(coins500);
                break;
            case "1000Coins":
                Debug.Log("1000 coins buyying init");
                BuyProductID(coins1000);
                break;
            default:
                Debug.Log("invalid coins amount");
                break;
        }
    }
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID returns null for an ID that was not registered in InitializePurchasing, so
            // that case is caught by the null check.
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Only starts the transaction; the outcome arrives later through ProcessPurchase
                // or OnPurchaseFailed.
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
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }
    /// <summary>
    /// Product IDs are compared with ordinal, case-sensitive matching. Every branch adds its pack
    /// size to the balance, stores the total under the "Coins" PlayerPrefs key, sends it with
    /// Unique_Id, and refreshes the label. For example, a balance of 250 plus coins300 gives 550.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, coins100, StringComparison.Ordinal))
        {
            GPGDemo.Instance.coinsValue += 100;
           
            PlayerPrefs.SetInt("Coins", GPGDemo.Instance.coinsValue);
            StartCoroutine(NotificationManager.Instance.UpdateCoins(GPGDemo.Instance.Unique_Id, GPGDemo.Instance.coinsValue));

            // The coin animation object is destroyed two seconds after it is spawned.
            var go = Instantiate(ObjectManager.Instance.coinAnimation);
            AudioManager.Instance.audioSource.clip = AudioManager.Instance.coinsSFX;
            AudioManager.Instance.audioSource.Play();
            Destroy(go, 2f);
            ObjectManager.Instance.coinsCount.text = "" + GPGDemo.Instance.coinsValue;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, coins300, StringComparison.Ordinal))
        {
            GPGDemo.Instance.coinsValue += 300;
            
            PlayerPrefs.SetInt("Coins", GPGDemo.Instance.coinsValue);
            StartCoroutine(NotificationManager.Instance.UpdateCoins(GPGDemo.Instance.Unique_Id, GPGDemo.Instance.coinsValue));

            var go = Instantiate(ObjectManager.Instance.coinAnimation);
            AudioManager.Instance.audioSource.clip = AudioManager.Instance.coinsSFX;
            AudioManager.Instance.audioSource.Play();
            Destroy(go, 2f);
            ObjectManager.Instance.coinsCount.text = "" + GPGDemo.Instance.coinsValue;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, coins500, StringComparison.Ordinal))
        {
            GPGDemo.Instance.coinsValue += 500;
            PlayerPrefs.SetInt("Coins", GPGDemo.Instance.coinsValue);
            StartCoroutine(NotificationManager.Instance.UpdateCoins(GPGDemo.Instance.Unique_Id, GPGDemo.Instance.coinsValue));

            var go = Instantiate(ObjectManager.Instance.coinAnimation);
            AudioManager.Instance.audioSource.clip = AudioManager.Instance.coinsSFX;
            AudioManager.Instance.audioSource.Play();
            Destroy(go, 2f);
            ObjectManager.Instance.coinsCount.text = "" + GPGDemo.Instance.coinsValue;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, coins1000, StringComparison.Ordinal))
        {
            GPGDemo.Instance.coinsValue += 1000;
            
            PlayerPrefs.SetInt("Coins", GPGDemo.Instance.coinsValue);
            StartCoroutine(NotificationManager.Instance.UpdateCoins(GPGDemo.Instance.Unique_Id, GPGDemo.Instance.coinsValue));

            var go = Instantiate(ObjectManager.Instance.coinAnimation);
            AudioManager.Instance.audioSource.clip = AudioManager.Instance.coinsSFX;
            AudioManager.Instance.audioSource.Play();
            Destroy(go, 2f);
            ObjectManager.Instance.coinsCount.text = "" + GPGDemo.Instance.coinsValue;
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Complete is also returned for unrecognized IDs, so the store treats every purchase that
        // reaches this method as finished and will not deliver it again.
        return PurchaseProcessingResult.Complete;
    }
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }


    public void OnGet15Coint_videoAds()
    {
        // The viewVideoAds preference is written before the ad is requested.
        PlayerPrefs.SetInt("viewVideoAds", 1);
        UnityAdsManager.Instance.ShowAd();

    }
}
