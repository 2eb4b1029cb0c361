/*
 * Connects the app to Unity Purchasing. Start registers every product from the default catalog,
 * starts initialization with this object as the listener, and subscribes BuyProductID to purchase
 * requests from TALTADORInAppPurchase. When initialization succeeds, the controller and extensions
 * are stored, restore runs, and localized prices are copied into
 * TALTADORInAppPurchase.ProductsPrices. Each completed purchase is logged, fulfilled through
 * TALTADORInAppPurchase.FullFill and then announced through OnPurchaseComplete with its product
 * id.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class TALTADORAndroidIAP : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Raised with the product id only after ProcessPurchase has logged and fulfilled the purchase;
	/// it is null when nothing is subscribed.
	/// </summary>
	public event Action<String> OnPurchaseComplete;

  	private ProductCatalog m_Catalog;

	protected IStoreController m_StoreController;          // The Unity Purchasing system.
	protected IExtensionProvider m_StoreExtensionProvider; 
	
   	/// <summary>
   	/// Unity Purchasing calls this after the Initialize call in Start succeeds. Both fields must be
   	/// set first, because RestorePurchases and getPrice depend on them.
   	/// </summary>
   	public void OnInitialized( IStoreController controller, IExtensionProvider extensions )
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

		RestorePurchases();

		InitPrices ();
    }

	/// <summary>
	/// Every id listed here must be known to the store controller, because getPrice reads the
	/// metadata of the lookup result directly.
	/// </summary>
	private void InitPrices()
	{
		TALTADORInAppPurchase.ProductsPrices["colors.palette"] = getPrice ("colors.palette");
		TALTADORInAppPurchase.ProductsPrices["unlock.all.packs"] = getPrice ("unlock.all.packs");
		TALTADORInAppPurchase.ProductsPrices["geometry.pack"] = getPrice ("geometry.pack");
		TALTADORInAppPurchase.ProductsPrices["mandala.pack"] = getPrice ("mandala.pack");
		TALTADORInAppPurchase.ProductsPrices["matryoshka.pack"] = getPrice ("matryoshka.pack");
		TALTADORInAppPurchase.ProductsPrices["animals.pack"] = getPrice ("animals.pack");
		TALTADORInAppPurchase.ProductsPrices["animals2.pack"] = getPrice ("animals2.pack");
		TALTADORInAppPurchase.ProductsPrices["mandala2.pack"] = getPrice ("mandala2.pack");
		TALTADORInAppPurchase.ProductsPrices["paintings.pack"] = getPrice ("paintings.pack");
		TALTADORInAppPurchase.ProductsPrices["florals.pack"] = getPrice ("florals.pack");
		TALTADORInAppPurchase.ProductsPrices["christmas.pack"] = getPrice ("christmas.pack");
		TALTADORInAppPurchase.ProductsPrices["sea.pack"] = getPrice ("sea.pack");
	}

	private string getPrice(string id)
	{
		return m_StoreController.products.WithID (id).metadata.localizedPriceString;
	}
	
	public IStoreController Controller{
		get{ return m_StoreController;}
	}
	
	
	/////////
	
	public void OnInitializeFailed ( InitializationFailureReason error )
	{
		Debug.Log("OnInitializeFailed");
	}
	
	
	public void OnPurchaseFailed( Product product, PurchaseFailureReason failureReason ) 
	{
		Debug.Log ("Pruchase failed");
	}
	
	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e )
	{
		// Any product id other than unlock.all.packs is logged as a single group purchase.
		if (e.purchasedProduct.definition.id != "unlock.all.packs")
		{
			TALTADORAnalytics.LogPurchaseOneGroup(e.purchasedProduct.definition.id);
		}
		else
		{
			TALTADORAnalytics.LogPurchaseAllGroups();
		}

		// Fulfillment runs before OnPurchaseComplete is raised.
		TALTADORInAppPurchase.FullFill (e.purchasedProduct.definition.id);
		if(OnPurchaseComplete!=null)
			OnPurchaseComplete(e.purchasedProduct.definition.id);

		Debug.Log ("Pruchase res:"+e.purchasedProduct.definition.id);
		// Returning Complete tells Unity Purchasing that this purchase needs no further
		// processing.
		return PurchaseProcessingResult.Complete;
	}

    
     public bool IsInitialized
    {
        get
        {
            // Becomes true only after OnInitialized has stored both values.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
    }
	
	public void BuyProductID(string productId)
	{
        // The purchase runs asynchronously, and its outcome arrives later through ProcessPurchase
        // or OnPurchaseFailed. A call made before initialization, or with an unknown or
        // unavailable id, is only logged.
        if (IsInitialized)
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
	
    
	
	
	// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
	// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
	public void RestorePurchases()
	{
		if (!IsInitialized)
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}
		
		// Only Apple and Windows Store players run an explicit restore here; on any other platform
		// this method does nothing further.
		if ( Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");
			
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else if( Application.platform == RuntimePlatform.WSAPlayerX86 || 
		        Application.platform == RuntimePlatform.WSAPlayerARM || 
		        Application.platform == RuntimePlatform.WSAPlayerX64)
		{
			IMicrosoftExtensions microsoft = m_StoreExtensionProvider.GetExtension<IMicrosoftExtensions>();
			microsoft.RestoreTransactions();
		}  
	}
    
	
	void Start()
	{
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        m_Catalog = ProductCatalog.LoadDefaultCatalog();

        // A product with store-specific ids is registered under each of them; a product without
        // any is registered under its catalog id alone.
        foreach (var product in m_Catalog.allProducts)
        {
            if (product.allStoreIDs.Count > 0)
            {
                var ids = new IDs();
                foreach (var storeID in product.allStoreIDs)
                {
                    ids.Add(storeID.id, storeID.store);
                }
                builder.AddProduct(product.id, product.type, ids);
            }
            else
            {
                builder.AddProduct(product.id, product.type);
            }
        }

		UnityPurchasing.Initialize( this, builder );
		// Requests that arrive before initialization finishes still reach BuyProductID, where they
		// are only logged as not initialized.
		TALTADORInAppPurchase.Instance.OnPurchaseProductEvent += Instance_OnPurchaseProductEvent;
	}

	private void Instance_OnPurchaseProductEvent (string pID)
	{
		BuyProductID (pID);
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	private static Action<bool> ab;
}
