/*
 * Sets up real-money purchases through Unity IAP, hands out the goods for each completed purchase
 * and shows the store's localized prices in the shop menu. Start calls InitializePurchasing, which
 * registers six products and hands itself to UnityPurchasing.Initialize; the store then calls back
 * into OnInitialized, ProcessPurchase or OnPurchaseFailed. The controller and extension provider
 * are static, so every Shop instance and the static BuyProductID share one store connection. After
 * each validated purchase, a one-second purchaseCooldown blocks BuyProductID until the Cooldown
 * coroutine runs it down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

//Real money purchases
public class Shop : MonoBehaviour, IStoreListener {
	/// <summary>
	/// Set only in OnInitialized; while it is null, Start starts initialization again.
	/// </summary>
	private static IStoreController m_StoreController;    					// The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider;				// The store-specific Purchasing subsystems.

	/// <summary>
	/// The generic product IDs that ProcessPurchase and OnInitialized compare against; each is
	/// mapped to an App Store ID and a Google Play ID when it is registered.
	/// </summary>
	public static string doubleAntimatterConsumable = "double_antimatter";
    public static string dmComsumable = "250gems";
    public static string dm2Consumable = "1000gems";
    public static string dm3Consumable = "2500gems";
    public static string dm4Consumable = "10000gems";
    public static string removeAdsNonConsumable = "remove_ads";

	private static string doubleantimatterIOSConsumable = "double_antimatter";
    private static string dmIOSConsumable = "250gems";
    private static string dm2IOSConsumable = "1000gems";
    private static string dm3IOSConsumable = "2500gems";
    private static string dm4IOSConsumable = "10000gems";
    private static string removeAdsIOSOnetime = "remove_ads";

	private static string doubleantimatterGPConsumable = "double_antimatter";
    private static string dmGPConsumable = "250gems";
    private static string dm2GPConsumable = "1000gems";
    private static string dm3GPConsumable = "2500gems";
    private static string dm4GPConsumable = "10000gems";
    private static string removeAdsGPOnetime = "remove_ads";

	/// <summary>
	/// Above zero, BuyProductID does nothing; it is set to 1 after a valid purchase and brought
	/// back to zero frame by frame by Cooldown.
	/// </summary>
	private static float purchaseCooldown;

	void Start(){
        if (m_StoreController == null){
            InitializePurchasing();
        }
    }

    public void InitializePurchasing() {
        // Returns early if the store is already set up, so a second Shop instance does not
        // initialize twice.
        if (IsInitialized()){
            return;
        }
        
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		
		builder.AddProduct(doubleAntimatterConsumable, ProductType.Consumable, new IDs(){
	        { doubleantimatterIOSConsumable, AppleAppStore.Name },
            { doubleantimatterGPConsumable, GooglePlay.Name},
        });

        builder.AddProduct(dmComsumable, ProductType.Consumable, new IDs(){
	        { dmIOSConsumable, AppleAppStore.Name },
            { dmGPConsumable, GooglePlay.Name},
        });

        builder.AddProduct(dm2Consumable, ProductType.Consumable, new IDs(){
	        { dm2IOSConsumable, AppleAppStore.Name },
            { dm2GPConsumable, GooglePlay.Name},
        });

        builder.AddProduct(dm3Consumable, ProductType.Consumable, new IDs(){
	        { dm3IOSConsumable, AppleAppStore.Name },
            { dm3GPConsumable, GooglePlay.Name},
        });

        builder.AddProduct(dm4Consumable, ProductType.Consumable, new IDs(){
	        { dm4IOSConsumable, AppleAppStore.Name },
            { dm4GPConsumable, GooglePlay.Name},
        });

        // This is the only product that is not consumable, so the store keeps its receipt, which
        // OnInitialized checks to restore ad removal.
        builder.AddProduct(removeAdsNonConsumable, ProductType.NonConsumable, new IDs() {
	        { removeAdsIOSOnetime, AppleAppStore.Name },
            { removeAdsGPOnetime, GooglePlay.Name}
        });
        
        // Runs asynchronously; the result comes back through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private static bool IsInitialized(){
        // Both references are needed: OnInitialized sets the controller before the extension
        // provider, so this is true only once that callback has finished.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public static void BuyProductID(string productId){
        // Calls made during the cooldown, or before initialization, return without a purchase and
        // without a message.
        if(purchaseCooldown <= 0){
			try{
				if (IsInitialized()){
			        Product product = m_StoreController.products.WithID(productId);
		            if (product != null && product.availableToPurchase){
		                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
		                // Only starts the purchase; the result arrives later through
		                // ProcessPurchase or OnPurchaseFailed.
		                m_StoreController.InitiatePurchase(product);
		            }
		            else{
		                Mail.mail("BuyProduct", "Not purchasing product, either is not found or is not available for purchase");
		            }
		        }
			} catch(Exception e){
				Mail.mail("BuyProduct", "Exception during purchase: " + e);
			}
        }
    }

    public void RestorePurchases(){
        if (!IsInitialized()){
            Mail.mail("RestorePurchases", "Not initialized");
            return;
        }

        // Restoring is only handled on Apple platforms; Google Play needs no call here.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer){
            Mail.mail("RestorePurchases started", "...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions(result => {
                Mail.mail("RestorePurchases continuing", result + " - If no further messages, no purchases available to restore.");
            });
        }
        else{
            Mail.mail("RestorePurchases", "FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e){
		bool validPurchase = true;

        // Checks the receipt against the bundled store tangle data and the app identifier;
        // Validate throws IAPSecurityException when the receipt does not pass.
        var validator = new CrossPlatformValidator(UnityEngine.Purchasing.Security.GooglePlayTangle.Data(),
        	UnityEngine.Purchasing.Security.AppleTangle.Data(), Application.identifier);
		
		try {
			validator.Validate(e.purchasedProduct.receipt);
		} catch (IAPSecurityException) {
            validPurchase = false; 
            Toast.s.CreateToast(Constants.C.GetString("Toast PurchaseFail"), 10);
        }

		if (validPurchase) {
            string productID = e.purchasedProduct.definition.id;

			// The dark matter packs grant 250, 1000, 2500 or 10000, matching their product IDs.
			if(productID == doubleAntimatterConsumable){
                Player.doubleAntimatter++;
            } else if (productID == removeAdsNonConsumable){
                ShopMenu.s.removeAds();
            } else if (productID == dmComsumable){
                Player.ChangeDarkMatter(250);
            } else if (productID == dm2Consumable){
                Player.ChangeDarkMatter(1000);
            } else if (productID == dm3Consumable){
                Player.ChangeDarkMatter(2500);
            } else if (productID == dm4Consumable){
                Player.ChangeDarkMatter(10000);
            } else {
                Mail.mail("Unrecognized product", "Purchase failed, unrecognized product: " + e.purchasedProduct.definition.id);
            }

            // The cooldown and both saves also run for an unrecognized product ID, as long as the
            // receipt passed.
            purchaseCooldown = 1;
            StartCoroutine(Cooldown());
            SaveLoad.LocalSave();
            StartCoroutine(Database.s.Store());
		}
		// Returns Complete whether or not the receipt passed, so the store treats the transaction
		// as finished in both cases.
		return PurchaseProcessingResult.Complete;
    }

    private IEnumerator Cooldown(){
        // At 60 frames per second, deltaTime is about 0.0167, so the 1 set in ProcessPurchase runs
        // out after about 60 frames, which is one second.
        while (purchaseCooldown > 0){
            yield return 0;
            purchaseCooldown -= Time.deltaTime;
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        m_StoreController = controller;

        // Because remove_ads is non-consumable, its receipt comes back on every start, which turns
        // ads off again after a reinstall.
        if (controller.products.WithID(removeAdsNonConsumable).hasReceipt){
            ShopMenu.s.removeAds();
        }

        m_StoreExtensionProvider = extensions;

        ShopMenu.s.gems1Price.text = m_StoreController.products.WithID(dmComsumable).metadata.localizedPriceString;
        ShopMenu.s.gems2Price.text = m_StoreController.products.WithID(dm2Consumable).metadata.localizedPriceString;
        ShopMenu.s.gems3Price.text = m_StoreController.products.WithID(dm3Consumable).metadata.localizedPriceString;
        ShopMenu.s.gems4Price.text = m_StoreController.products.WithID(dm4Consumable).metadata.localizedPriceString;
        ShopMenu.s.doubleAntiPrice.text = m_StoreController.products.WithID(doubleAntimatterConsumable).metadata.localizedPriceString;
        ShopMenu.s.removeAdsPrice.text = m_StoreController.products.WithID(removeAdsNonConsumable).metadata.localizedPriceString;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        // User cancels, duplicate transactions, unknown reasons and pending purchases are ignored;
        // only the other failure reasons are reported through Mail.
        if(failureReason != PurchaseFailureReason.UserCancelled && failureReason != PurchaseFailureReason.DuplicateTransaction && failureReason != PurchaseFailureReason.Unknown && failureReason != PurchaseFailureReason.ExistingPurchasePending){
            Mail.mail("Purchase failed", "OnPurchaseFailed: Product: " + product.definition.storeSpecificId + " , PurchaseFailureReason: " + failureReason);
        }
    }
}
