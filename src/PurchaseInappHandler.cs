/*
 * Wraps Unity IAP in one persistent object. Start keeps the first instance, destroys later ones
 * and initializes the store if needed. OnInitialized stores the controller and extensions in
 * static fields that IsInitialized checks. A buy call records one success callback and the
 * expected product ID in kProductID, then starts the purchase. ProcessPurchase fires the callback
 * only when the delivered product matches kProductID, then parses the receipt. Failures are only
 * logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;


public class PurchaseInappHandler : MonoBehaviour, IStoreListener
{
	public static PurchaseInappHandler mInstance;

	/// <summary>
	/// Static so the store survives scene loads and destroyed duplicates; IsInitialized needs both
	/// fields set.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	//more info https://docs.unity3d.com/ScriptReference/Purchasing.PurchaseProcessingResult.html
	//https://docs.unity3d.com/Manual/UnityIAPSettingUp.html

	public static string kProductID = "consumable";


	/// <summary>
	/// At most one of these two is set by BuyConsumable; successpurchase prefers onSuccessEvent.
	/// </summary>
	private UnityEvent onSuccessEvent;
	private Action<bool> OnCompleted;

	void Start()
	{
		// The UnityEngine.Object bool check treats a destroyed instance as absent, so a new one
		// can take over.
		if (mInstance)
		{
			Destroy(gameObject);
			return;
		}

		mInstance = this;
		if (m_StoreController == null)
		{
			this.InitializePurchasing();
		}
		DontDestroyOnLoad(gameObject);
	}

	public void InitializePurchasing()
	{
		if (IsInitialized())
		{
			return;
		}
		// Every product is registered as Consumable.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		//ads
		builder.AddProduct("stickarchery_removeads_399", ProductType.Consumable);
		//coins
		builder.AddProduct("stickarchery_coins_099", ProductType.Consumable);
		builder.AddProduct("stickarchery_coins_299", ProductType.Consumable);
		builder.AddProduct("stickarchery_coins_499", ProductType.Consumable);
		builder.AddProduct("stickarchery_coins_999", ProductType.Consumable);
		builder.AddProduct("stickarchery_coins_3999", ProductType.Consumable);
		//diamond
		builder.AddProduct("stickarchery_diamond_199", ProductType.Consumable);
		builder.AddProduct("stickarchery_diamond_499", ProductType.Consumable);
		builder.AddProduct("stickarchery_diamond_999", ProductType.Consumable);
		builder.AddProduct("stickarchery_diamond_2599", ProductType.Consumable);
		builder.AddProduct("stickarchery_diamond_9499", ProductType.Consumable);
		//items
		builder.AddProduct("stickarchery_item1_099", ProductType.Consumable);
		builder.AddProduct("stickarchery_item2_199", ProductType.Consumable);
		builder.AddProduct("stickarchery_item3_199", ProductType.Consumable);
		builder.AddProduct("stickarchery_item4_199", ProductType.Consumable);
		//avatar
		builder.AddProduct("stickarchery_santa_099", ProductType.Consumable);
		builder.AddProduct("stickarchery_witch_099", ProductType.Consumable);
		builder.AddProduct("stickarchery_witch_199", ProductType.Consumable);
		builder.AddProduct("stickarchery_witch_299", ProductType.Consumable);
		builder.AddProduct("stickarchery_chevalier_199", ProductType.Consumable);
		builder.AddProduct("stickarchery_chevalier_299", ProductType.Consumable);
		builder.AddProduct("stickarchery_chevalier_399", ProductType.Consumable);
		builder.AddProduct("stickarchery_viking_899", ProductType.Consumable);
		builder.AddProduct("stickarchery_viking_499", ProductType.Consumable);
		builder.AddProduct("stickarchery_viking_299", ProductType.Consumable);
		builder.AddProduct("stickarchery_zombie_999", ProductType.Consumable);
		builder.AddProduct("stickarchery_zombie_499", ProductType.Consumable);
		builder.AddProduct("stickarchery_zombie_299", ProductType.Consumable);
		builder.AddProduct("stickarchery_ironman_1999", ProductType.Consumable);
		builder.AddProduct("stickarchery_ironman_1099", ProductType.Consumable);
		builder.AddProduct("stickarchery_ironman_599", ProductType.Consumable);
		builder.AddProduct("stickarchery_hulk_2099", ProductType.Consumable);
		builder.AddProduct("stickarchery_hulk_1099", ProductType.Consumable);
		builder.AddProduct("stickarchery_hulk_699", ProductType.Consumable); 

		// Initialization is asynchronous; the outcome arrives through OnInitialized or
		// OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}








	/// <summary>
	/// Runs only one callback: onSuccessEvent if set, otherwise OnCompleted(true); nothing happens
	/// if both are null.
	/// </summary>
	void successpurchase(){
		if(onSuccessEvent != null){
			onSuccessEvent.Invoke();
		} else if(OnCompleted != null){
			OnCompleted(true);
		}
	}



	static void CompletedAndroidPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature)
	{
	}

	static void CompletedIosPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt)
	{

	}


	#region buy a product

	/// <summary>
	/// Each overload clears the other callback type so a callback from an earlier purchase is not
	/// fired for this one.
	/// </summary>
	public void BuyConsumable(UnityEvent e, string namesku)
	{
		onSuccessEvent = e;
		OnCompleted = null;
		kProductID = namesku;
		this.BuyProductID(namesku);
	}

	public void BuyConsumable(Action<bool> OnCompleted, string namesku)
	{
		onSuccessEvent = null;
		this.OnCompleted = OnCompleted;
		kProductID = namesku;
		this.BuyProductID(namesku);
	}

	/// <summary>
	/// Only onSuccessEvent is replaced; kProductID and OnCompleted keep their earlier values.
	/// </summary>
	public void BuyNonConsumable(UnityEvent e, string namesku)
	{
		onSuccessEvent = e; this.BuyProductID(namesku);
	}

	public void BuySubscription()
	{

	}

	/// <summary>
	/// On either failure path only a log line is written, so the stored callback is not invoked.
	/// </summary>
	private void BuyProductID(string productId)
	{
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

	#endregion


	#region restore

	/// <summary>
	/// On Apple platforms restored purchases are delivered through ProcessPurchase, which fires
	/// onSuccessEvent only for a product equal to kProductID.
	/// </summary>
	public void RestorePurchases(UnityEvent e)
	{
		onSuccessEvent = e;
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");

			IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) =>
			{
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
	#endregion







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
	/// An ordinal, case-sensitive match; a non-matching product still gets Complete but no
	/// callback.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		if (String.Equals(args.purchasedProduct.definition.id, kProductID, StringComparison.Ordinal))
		{
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			successpurchase();

			var localePrice = args.purchasedProduct.metadata.localizedPriceString;
			var currency = args.purchasedProduct.metadata.isoCurrencyCode;

			// The receipt's Payload is itself JSON, so it is decoded a second time to read its
			// json and signature entries.
			var dict = (Dictionary<string, object>)MiniJson.JsonDecode(args.purchasedProduct.receipt);
			if (dict != null)
			{
				string payload = (string)dict["Payload"];
				string productId = args.purchasedProduct.definition.id;

				double amount = 0;
				// A localized price such as "$0.99" fails to parse, leaving amount at 0.
				double.TryParse(localePrice, out amount);

				var dict2 = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
				var json = (string)dict2["json"];
				var signature = (string)dict2["signature"];

				CompletedAndroidPurchase(productId, currency, 1, amount, json, signature);
			}
		}

		// Complete is returned on every path, so the store treats each purchase as finished.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
