/*
 * Wraps Unity IAP for one non-consumable no-ads product through a lazily created instance that is
 * also the store listener. Configure registers the product, with a separate ID for Google Play,
 * and starts initialization. The store and extension objects arrive later in OnInitialized; until
 * then IsConfigured is false and buying or restoring only logs. ProcessPurchase, which Unity IAP
 * also calls for restored purchases, turns ads off in preferences, disables the menu's no-ads
 * button and removes the banner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace CHController
{
  using CHModel;

  public class CHPurchaseController: IStoreListener
  {
    /// <summary>
    /// Static, like storeController, and null until initialization succeeds.
    /// </summary>
    private static IExtensionProvider extensionProvider;
    
    private static CHPurchaseController instance;

    private const string kProductNoAds = "iap.noads";
    private const string kAppStoreProductNoAds = "in.selsavel.plastic.iap.noads";
    private const string kPlayStoreProductNoAds = "no_ad";
    
    public Button ButtonNoAds;
    
    /// <summary>
    /// Runs once, on the first Instance access, and clears both store handles.
    /// </summary>
    private CHPurchaseController()
    {
      storeController = null;
      CHPurchaseController.extensionProvider = null;
    }

    public static CHPurchaseController Instance
    {
      get 
      {
        if (instance == null)
        {
          instance = new CHPurchaseController();
        }
        return instance;
      }
    }

    public bool IsConfigured
    {
      get 
      {
        return storeController != null && CHPurchaseController.extensionProvider != null;
      }
    }

    public void BuyProductNoAds()
    { 
      BuyProduct(kProductNoAds);
    }

    public void RestoreAllPurchases()
    {
      // Only IOS and Mac store require for restore operation.
      if (!IsConfigured)
      {
        Debug.Log("Nothign to restore as In-App purchasing is not configured.");
        return;
      }

      if (Application.platform == RuntimePlatform.IPhonePlayer
        || Application.platform == RuntimePlatform.OSXPlayer)
      {
        var extension = CHPurchaseController.extensionProvider.GetExtension<IAppleExtensions>();
        // The callback only reports whether the restore request succeeded; each restored product
        // is delivered separately to ProcessPurchase.
        extension.RestoreTransactions((bool result) => {
          Debug.Log("Started restoring the products that are purchased(if any). " + result);
        });
      }
      else
      {
        Debug.Log("This platform does not support/require restoring purchases.");
      }
    }

    #region IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
      Debug.Log("In-App purchase configured.");
      // Overall Purchasing system, configured with products for this application.
      storeController = controller;
      // Store specific subsystem, for accessing device-specific store features.
      CHPurchaseController.extensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
      Debug.Log("Failed to configure In-App purchase. " + error);
    }
    
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
    {
      string productId = args.purchasedProduct.definition.id;
      Debug.Log("Validating purchase of the product " + productId);
      // Compares against the generic product ID that Configure registered, not the Google Play ID.
      if(String.Equals(productId, kProductNoAds, StringComparison.Ordinal))
      {
        // No ads purchased.
        CHPlayerPreferences.AdsDisabled = true;
        if(ButtonNoAds)
        {
          ButtonNoAds.interactable = false;
        }
        CHAdController.Instance.HideBanner();
      }

      Debug.Log("Successfully purchased product " + productId);
      // Complete tells the store the purchase is finished; a product with any other ID is also
      // completed, with no effect.
      return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
      Debug.Log("Failed to purchase product " + product.definition.storeSpecificId
        + "Reason: " + failureReason.ToString());
    }
    #endregion

    public void Configure()
    {
      // IsConfigured turns true only in OnInitialized, so a call made before that callback starts
      // initialization again.
      if (IsConfigured)
      {
        return;
      }

      var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

      // Non consumable.
      builder.AddProduct(kProductNoAds, ProductType.NonConsumable, new IDs
      {
        { kPlayStoreProductNoAds, GooglePlay.Name }
      });
      UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Shared by the single instance and read by IsConfigured and BuyProduct.
    /// </summary>
    private static IStoreController storeController = null;

    private void BuyProduct(string identifier)
    {
      if (!IsConfigured)
      {
        Debug.Log("In-App purchasing is not configured");
        return;
      }

      var product = storeController.products.WithID(identifier);
      // An unknown ID, or a product the store reports as unavailable, is skipped without a log.
      if (product != null && product.availableToPurchase)
      {
        storeController.InitiatePurchase(product);
        Debug.Log(
          string.Format("Initiating purchase of product : '{0}'",
          product.definition.id
        ));
      }
    }
  }
}
