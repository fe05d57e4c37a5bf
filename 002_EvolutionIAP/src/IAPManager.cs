/*
 * Puts the Prime31 StoreKit (iOS) and Google IAB (Android) billing plugins behind one persistent
 * singleton MonoBehaviour that checks the runtime platform on every call. Public methods turn an
 * IAPIdentifier into a store product string and call the matching plugin binding. Results come
 * back asynchronously through the plugins' static events, which OnEnable subscribes to and
 * OnDisable unsubscribes from. The product lists those events deliver are cached and read by the
 * title, price and description getters. Purchases are raised again as this class's own events in
 * IAPIdentifier terms; on Android a purchase is consumed first, and only the consume success
 * raises them.
 */
using Evolution.IAP;
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using System;

namespace Evolution.IAP
{
		#region delegates
		/// <summary>
		/// On iOS, quantity is the StoreKit transaction's quantity; on Android it is always 1,
		/// raised from the consume-success handler.
		/// </summary>
		public delegate void ProductSuccessfullyPurchasedEventHandler(IAPIdentifier productIdentifier, int quantity);
		/// <summary>
		/// Raised right after the plain event for the same purchase, with the transaction's
		/// ToString text added.
		/// </summary>
		public delegate void ProductSuccessfullyPurchasedEventHandlerDetailed(IAPIdentifier productIdentifier, int quantity, string transactionInfo);
		/// <summary>
		/// Receives the plugin's raw error string unchanged; on Android it can be JSON that the
		/// failure handler tries to parse.
		/// </summary>
		public delegate void ProductPurchaseFailedEventHandler(string reason);
		public delegate void ProductPurchaseCancelledEventHandler(string reason);
		/// <summary>
		/// Takes no arguments, and the product cache is replaced before it fires, so subscribers
		/// can call the getters straight away.
		/// </summary>
		public delegate void ProductListReceivedFromServerEventHandler();
		#endregion
		
		#region enums
		public enum PurchaseManagementIdentifier
		{
				RestoreTransactions
		}
		#endregion
		
		public sealed class IAPManager:MonoBehaviour
		{
		
		private StoreKitManager 	_theStoreKitManager;	
		private GoogleIABManager    _theIABManager;
		/// <summary>
		/// Backing delegates for the explicit event accessors below; every raise site null-checks
		/// them, so raising with no subscribers does nothing.
		/// </summary>
		private ProductSuccessfullyPurchasedEventHandlerDetailed _productSuccessfullyPurchasedDetailed;
		private ProductSuccessfullyPurchasedEventHandler _productSuccessfullyPurchased;
		private ProductPurchaseFailedEventHandler _productPurchaseFailed;
		private ProductPurchaseCancelledEventHandler _productPurchaseCancelled;
		private ProductListReceivedFromServerEventHandler _productListReceivedFromServer;
		/// <summary>
		/// Android purchases from the last inventory query; isProductAlreadyPurchased searches this
		/// list.
		/// </summary>
		private List<GooglePurchase> _savedTransactions;

		#region properties
		
		/// <summary>
		/// Set by the first Awake; any later instance's Awake throws, so a second IAPManager in a
		/// scene fails at startup.
		/// </summary>
		public static IAPManager Instance {get; private set;}

		/// <summary>
		/// Replaced as a whole by productListReceived and null until the first list arrives, so the
		/// iOS getters return null before then.
		/// </summary>
		private List<StoreKitProduct> _Products{get; set;}
		/// <summary>
		/// Android counterpart of _Products, filled from the SKU list of an inventory query.
		/// </summary>
		private List<GoogleSkuInfo> _IABProducts {get; set;}

		
		public event ProductSuccessfullyPurchasedEventHandlerDetailed ProductSuccessfullyPurchasedDetailed
		{
				add
				{
					_productSuccessfullyPurchasedDetailed += value;
				}
				remove
				{
					_productSuccessfullyPurchasedDetailed -= value;
				}
		}
		
		public event ProductSuccessfullyPurchasedEventHandler ProductSuccessfullyPurchased
		{
				add
				{
					_productSuccessfullyPurchased += value;
				}
				remove
				{
					_productSuccessfullyPurchased -= value;	
				}		
		}
		
		public event ProductPurchaseFailedEventHandler ProductPurchaseFailed
		{
				add
				{
					_productPurchaseFailed += value;
				}
				remove
				{
					_productPurchaseFailed -= value;	
				}
		}
		
		public event ProductPurchaseCancelledEventHandler ProductPurchaseCancelled
		{
				add
				{
					_productPurchaseCancelled += value;
				}
				remove
				{
					_productPurchaseCancelled -= value;
				}
		}
		
		public event ProductListReceivedFromServerEventHandler ProductListReceivedFromServer
		{
				add
				{
					_productListReceivedFromServer += value;
				}
				remove
				{
					_productListReceivedFromServer -= value;	
				}
		}
		#endregion

		/// <summary>
		/// When true, GetProductPrice and GetProductTitle return an empty string without reading
		/// the store caches.
		/// </summary>
		private bool isUnlimitedVersion = false;
		/// <summary>
		/// Gates most of the diagnostic output; note that on Android it also gates the JSON parsing
		/// in the failure handler.
		/// </summary>
		public bool UseLogging = true;
		
		#region Constructor
		public IAPManager ()
		{
			UseLogging = true;
		}
		
		#endregion
		
		#region Monobehaviour events
		
		/// <summary>
		/// The throw comes before the assignment, so the first manager stays registered as
		/// Instance.
		/// </summary>
		private void Awake()
		{
				if (Instance != null)
				{
						throw new InvalidOperationException("IAPManager is a singletone-class");
				}
				Instance = this;
				Debug.Log("Starting IAP MAnager");
				// Only the plugin component for the current platform is attached; in the editor or
				// on other platforms neither is, and every platform branch in this class does
				// nothing.
				if(Application.platform == RuntimePlatform.IPhonePlayer)
                    _theStoreKitManager=gameObject.AddComponent<StoreKitManager>();
            else if(Application.platform == RuntimePlatform.Android)
                _theIABManager=gameObject.AddComponent<GoogleIABManager>();
			// Keeps the GameObject, and the plugin component added to it, alive across scene
			// loads.
			DontDestroyOnLoad(gameObject);
		}
		
		/// <summary>
		/// Every subscription here must be mirrored in OnDisable: these are static events, so a
		/// missed removal would keep calling a disabled manager and would deliver twice after
		/// re-enable.
		/// </summary>
		private void OnEnable()
		{
				if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
						StoreKitManager.productPurchaseAwaitingConfirmationEvent += productPurchaseAwaitingConfirmationEvent;
						StoreKitManager.purchaseSuccessfulEvent += purchaseSuccessful;
						StoreKitManager.purchaseCancelledEvent += purchaseCancelled;
						StoreKitManager.purchaseFailedEvent += purchaseFailed;
						StoreKitManager.receiptValidationFailedEvent += receiptValidationFailed;
						StoreKitManager.receiptValidationRawResponseReceivedEvent += receiptValidationRawResponseReceived;
						StoreKitManager.receiptValidationSuccessfulEvent += receiptValidationSuccessful;
						StoreKitManager.productListReceivedEvent += productListReceived;
						StoreKitManager.productListRequestFailedEvent += productListRequestFailed;
						StoreKitManager.restoreTransactionsFailedEvent += restoreTransactionsFailed;
						StoreKitManager.restoreTransactionsFinishedEvent += restoreTransactionsFinished;
						StoreKitManager.paymentQueueUpdatedDownloadsEvent += paymentQueueUpdatedDownloadsEvent;	 
				}
				
				else if(isAndroidPlattform())
				{
					Debug.Log("IAPManager");
					// Billing is initialised on every enable, before the handlers below are
					// attached.
					GoogleIABBase.init("YOUR_GOOGLE_PLAY_BASE64_PUBLIC_KEY");
					
					GoogleIABManager.purchaseSucceededEvent += GoogleIabManagerOnPurchaseSucceededEvent;
					GoogleIABManager.purchaseFailedEvent += GoogleIabManagerOnPurchaseFailedEvent;
					// Consume failures and billing-not-supported go to the same failure handler,
					// so ProductPurchaseFailed subscribers see them as well.
					GoogleIABManager.consumePurchaseFailedEvent += GoogleIabManagerOnPurchaseFailedEvent; 
					GoogleIABManager.billingNotSupportedEvent += GoogleIabManagerOnPurchaseFailedEvent; 
					GoogleIABManager.queryInventorySucceededEvent += GoogleIabManagerOnQueryInventorySucceededEvent;
					GoogleIABManager.queryInventoryFailedEvent += GoogleIabManagerOnQueryInventoryFailedEvent;
					// billingNotSupportedEvent now has two handlers; both run, one logging and one
					// raising ProductPurchaseFailed.
					GoogleIABManager.billingNotSupportedEvent += GoogleIabManagerOnBillingNotSupportedEvent;
					GoogleIABManager.billingSupportedEvent += GoogleIabManagerOnBillingSupportedEvent;
					GoogleIABManager.consumePurchaseSucceededEvent += GoogleIabManagerOnConsumeSucceededEvent;
				}

		}



		/// <summary>
		/// Last step of the Android purchase flow: purchase success, then consumeProduct, then this
		/// event. Both public events are raised here with quantity 1, because a consume covers one
		/// purchase.
		/// </summary>
		void GoogleIabManagerOnConsumeSucceededEvent (GooglePurchase googlePurchase)
		{
			if(UseLogging)
			{
				Debug.Log("IAPManager:GoogleIabManagerOnConsumeSucceededEvent consumed product: "+googlePurchase);
			}
			IAPIdentifier productIdentifier = IAPIdentifierDataMapper.identifierFromProductKey(googlePurchase.productId);


				if(_productSuccessfullyPurchased!=null)
				{
					_productSuccessfullyPurchased(productIdentifier, 1);
				}
				
				if(_productSuccessfullyPurchasedDetailed!=null)
				{
						_productSuccessfullyPurchasedDetailed(productIdentifier,1,googlePurchase.ToString()); 
				}
			
		}
		private bool isAndroidPlattform()
		{
			return Application.platform == RuntimePlatform.Android;
		}
		
		/// <summary>
		/// Removes exactly the handlers OnEnable added, under the same platform checks, so enable
		/// and disable stay balanced.
		/// </summary>
		private void OnDisable()
		{
				if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
						StoreKitManager.productPurchaseAwaitingConfirmationEvent -= productPurchaseAwaitingConfirmationEvent;
						StoreKitManager.purchaseSuccessfulEvent -= purchaseSuccessful;
						StoreKitManager.purchaseCancelledEvent -= purchaseCancelled;
						StoreKitManager.purchaseFailedEvent -= purchaseFailed;
						StoreKitManager.receiptValidationFailedEvent -= receiptValidationFailed;
						StoreKitManager.receiptValidationRawResponseReceivedEvent -= receiptValidationRawResponseReceived;
						StoreKitManager.receiptValidationSuccessfulEvent -= receiptValidationSuccessful;
						StoreKitManager.productListReceivedEvent -= productListReceived;
						StoreKitManager.productListRequestFailedEvent -= productListRequestFailed;
						StoreKitManager.restoreTransactionsFailedEvent -= restoreTransactionsFailed;
						StoreKitManager.restoreTransactionsFinishedEvent -= restoreTransactionsFinished;
						StoreKitManager.paymentQueueUpdatedDownloadsEvent -= paymentQueueUpdatedDownloadsEvent;	 
				}
				else if (isAndroidPlattform()) 
				{
					GoogleIABManager.purchaseSucceededEvent -= GoogleIabManagerOnPurchaseSucceededEvent;
					GoogleIABManager.purchaseFailedEvent -= GoogleIabManagerOnPurchaseFailedEvent;
					GoogleIABManager.consumePurchaseFailedEvent -= GoogleIabManagerOnPurchaseFailedEvent;
					GoogleIABManager.billingNotSupportedEvent -= GoogleIabManagerOnPurchaseFailedEvent;
					GoogleIABManager.queryInventorySucceededEvent -= GoogleIabManagerOnQueryInventorySucceededEvent;
					GoogleIABManager.queryInventoryFailedEvent -= GoogleIabManagerOnQueryInventoryFailedEvent;
					GoogleIABManager.billingNotSupportedEvent -= GoogleIabManagerOnBillingNotSupportedEvent;
					GoogleIABManager.billingSupportedEvent -= GoogleIabManagerOnBillingSupportedEvent;
					GoogleIABManager.consumePurchaseSucceededEvent -= GoogleIabManagerOnConsumeSucceededEvent;
				}
		}
		
		#endregion
		
		#region Callbacks
		
		/// <summary>
		/// The cache is assigned before the event is raised, so listeners read the new list and not
		/// the old one.
		/// </summary>
		private void productListReceived(List<StoreKitProduct> productList)
		{
        	if(UseLogging)
        	{
        		foreach( StoreKitProduct product in productList )
        				Debug.Log(product+"\n");
        	}
        	_Products=productList;   
        	if(_productListReceivedFromServer!=null)
				{
					_productListReceivedFromServer();	
				}
		}
		
		/// <summary>
		/// Only logged: the previous _Products list, or null, stays in place and no event is
		/// raised, so listeners waiting for the product list get no signal.
		/// </summary>
		private void productListRequestFailed(string error)
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info("IAPManager: productListRequestFailed: " + error );
			}
		}
		
		/// <summary>
		/// The receipt-validation callbacks only log; none of them changes state or raises an
		/// event.
		/// </summary>
		private void receiptValidationSuccessful()
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info( "IAPManager: receipt validation successful" );
			}
		}
		
		
		private void receiptValidationFailed( string error )
		{
			if(UseLogging)
			{
					IHDebug.Logger.Info( "IAPManager: receipt validation failed with error: " + error );
			}
		}
		
		
		private void receiptValidationRawResponseReceived( string response )
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info( "IAPManager: receipt validation raw response: " + response );
			}
		}
		
		/// <summary>
		/// Forwards the StoreKit error text unchanged to ProductPurchaseFailed subscribers.
		/// </summary>
		private void purchaseFailed(string error)
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info("IAPManager: purchase failed with error: " + error );
			}
			if(_productPurchaseFailed!=null)
			{
			 		_productPurchaseFailed(error);
			}
		}

		/// <summary>
		/// Cancellation goes to its own event and is not reported as a failure.
		/// </summary>
		private void purchaseCancelled(string error)
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info( "IAPManager: purchase cancelled with error: " + error );
			}
			if(_productPurchaseCancelled!=null)
			{
			 	_productPurchaseCancelled(error);
			}
		}
		
		
		/// <summary>
		/// Only logged; the purchase result arrives later through purchaseSuccessful or
		/// purchaseFailed.
		/// </summary>
		private void productPurchaseAwaitingConfirmationEvent(StoreKitTransaction transaction)
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info( "IAPManager: productPurchaseAwaitingConfirmationEvent: " + transaction );
			}
		}
		
		
		/// <summary>
		/// On iOS a successful purchase goes straight to the handler, which raises both purchased
		/// events without any consume step.
		/// </summary>
		private void purchaseSuccessful(StoreKitTransaction transaction)
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info( "IAPManager:purchaseSuccessful: purchased product: " + transaction );
			}
			_handlePurchasedProductIdentifier(transaction);
		}
		
		
		private void restoreTransactionsFailed(string error)
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info("IAPManager: restoreTransactionsFailed: " + error );
			}
		}
		
		
		/// <summary>
		/// After a restore, every saved StoreKit transaction is passed through the purchase handler
		/// again. Listeners therefore get one purchased event per saved transaction, including
		/// items they already granted, and must tolerate repeats.
		/// </summary>
		private void restoreTransactionsFinished()
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info("IAPManager: restoreTransactionsFinished" );
			}
			var savedTransactions = StoreKitBinding.getAllSavedTransactions();
				foreach (var savedTransaction in savedTransactions) 
				{
					_handlePurchasedProductIdentifier(savedTransaction);
				}
		}
		
		
		/// <summary>
		/// Download updates are only written to the log, and only when logging is on.
		/// </summary>
		private void paymentQueueUpdatedDownloadsEvent(List<StoreKitDownload> downloads)
		{
			if(UseLogging)
			{
			IHDebug.Logger.Info("IAPManager: paymentQueueUpdatedDownloadsEvent: " );
				foreach (var dl in downloads)
				{
					Debug.Log(dl);
				}
			}
		}
		#endregion
		
		#region Private
		//Don't couple ID in IAPMng to SK_Id
	
		private StoreKitProduct _GetProduct (IAPIdentifier iapIdentifier)
		{
				// Maps the enum to the store string, then does a linear Find that returns the
				// first match, or null when nothing matches or the cache was never loaded.
				string productIdentifier = IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(iapIdentifier);
				IHDebug.Logger.Info("IAPManager: GetProduct: " + productIdentifier);
				if(_Products != null){
                return _Products.Find(theProduct => theProduct.productIdentifier == productIdentifier);
				}
				return null;	
		}

		/// <summary>
		/// Android counterpart of _GetProduct, matching on GoogleSkuInfo.productId; it returns null
		/// in the same cases.
		/// </summary>
		private GoogleSkuInfo _GetIABProduct (IAPIdentifier iapIdentifier)
		{
			string productIdentifier = IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(iapIdentifier);
			IHDebug.Logger.Info("IAPManager: GetProduct: " + productIdentifier);
			if(_IABProducts != null){
				return _IABProducts.Find(theProduct => theProduct.productId == productIdentifier);
			}
			return null;
		}

		/// <summary>
		/// Billing support and inventory failure are only logged; neither raises a public event.
		/// </summary>
		void GoogleIabManagerOnBillingSupportedEvent ()
		{
			Debug.Log("Billing  Supported on this Dev/APK");
			
		}
		void GoogleIabManagerOnBillingNotSupportedEvent (string error)
		{
			Debug.Log("Billing Not Supported on this Dev/APK");
		}
		void GoogleIabManagerOnQueryInventoryFailedEvent (string error)
		{
			Debug.Log("GoogleIabManagerOnQueryInventoryFailedEvent: " + error);
		}
		/// <summary>
		/// Plays the role that productListReceived has on iOS: it stores the SKU list and raises
		/// the same ProductListReceivedFromServer event.
		/// </summary>
		void GoogleIabManagerOnQueryInventorySucceededEvent (List<GooglePurchase> googlePurchases, List<GoogleSkuInfo> googleSkuInfos)
		{
			if(UseLogging){
					Debug.Log("IAPManager: total productsReceived: " + googlePurchases.Count);
					Debug.Log("IAPManager: total skuInfos recieved: " + googleSkuInfos.Count);
				_savedTransactions=googlePurchases;
				foreach (var googlePurchase in _savedTransactions) {
						Debug.Log(googlePurchase.ToString());
				}
				 
				foreach (var product in googleSkuInfos) {
						Debug.Log(product.ToString()+"\n");
				}
			}
			// Assigned before the event for the same reason as on iOS: the getters read
			// _IABProducts.
			_IABProducts=googleSkuInfos;
			if(_productListReceivedFromServer!=null)
			{
				_productListReceivedFromServer();	
			}
		}
		/// <summary>
		/// The error text is treated as JSON only when logging is on. Parsing and lookup sit in a
		/// try block, so non-JSON text or a missing key only logs a warning. The failure event is
		/// raised whatever the parse result.
		/// </summary>
		private void GoogleIabManagerOnPurchaseFailedEvent (string error)
		{
			if(UseLogging)
			{
			Debug.Log("IAPManager: purchase failed with error: " + error);
				// Check the billing response & decide what to do with it
				var json=error.dictionaryFromJson();
				try {
						// If the "response" lookup or the int cast throws, the catch below logs a
						// warning; only ItemAlreadyOwned gets its own handling, logging the
						// "result" text.
						int response = (int)json["response"];
						switch (response) {
						case (int)BillingResponse.ItemAlreadyOwned:
								IHDebug.Logger.Warn(json["result"].ToString());
								break;
						}
				} catch (Exception e) {
						IHDebug.Logger.Warn("failed to deserialize result from google iab - " + e);
				}
			}
			if(_productPurchaseFailed!=null)
			{
			 	_productPurchaseFailed(error);
			}
		}
		
		/// <summary>
		/// Android success does not raise the public events here; they come from the
		/// consume-success handler once the consume completes.
		/// </summary>
		private void GoogleIabManagerOnPurchaseSucceededEvent (GooglePurchase googlePurchase)
		{
			if(UseLogging)
			{
			Debug.Log("IAPManager:GoogleIabManagerOnPurchaseSucceededEvent purchased product: " + googlePurchase);
			}
			// If purchase a consumable/coin package => Consume it so we can buy other thing
			// We needs to wait for a consumer to allow to continue (like saving the coin)
			// Once it saved, allow it to proceed
			_handlePurchasedProductIdentifier(googlePurchase);
		}
		
			/// <summary>
			/// iOS path: maps the transaction's product key to an IAPIdentifier and raises the
			/// plain event and then the detailed one; a null transaction is skipped without any
			/// event.
			/// </summary>
			private void _handlePurchasedProductIdentifier(StoreKitTransaction transaction)
		{
				// Find what package user purchased. Put to the player's inventory.

				if(transaction != null)
				{
				IAPIdentifier productIdentifier = IAPIdentifierDataMapper.identifierFromProductKey(transaction.productIdentifier);
				
				
				if(_productSuccessfullyPurchased!=null)
				{
					_productSuccessfullyPurchased(productIdentifier, transaction.quantity);
				}
				
				if(_productSuccessfullyPurchasedDetailed!=null)
				{
						_productSuccessfullyPurchasedDetailed(productIdentifier,transaction.quantity,transaction.ToString()); 
				}
				}
		}
		
		/// <summary>
		/// Android overload: it only starts consuming the product by its Play product id; the
		/// purchased events follow asynchronously from GoogleIabManagerOnConsumeSucceededEvent.
		/// </summary>
		private void _handlePurchasedProductIdentifier(GooglePurchase transaction)
		{
			// Find what package user purchased. Put to the player's inventory.
			
			if(transaction != null)
			{
				IAPIdentifier productIdentifier = IAPIdentifierDataMapper.identifierFromProductKey(transaction.productId);
				


				GoogleIABBase.consumeProduct(transaction.productId);
			}
		}
		#endregion
		#region Server Communcation
		
		/// <summary>
		/// Asks the store for every identifier the mapper knows. Results arrive later through
		/// productListReceived on iOS or the inventory-succeeded handler on Android, and only then
		/// do the getters return data.
		/// </summary>
		public void requestAllProductData()
		{
				IHDebug.Logger.Info("IAPMAnager:requestAllProductData - Startt" );
				string[] productIdentifiers = IAPIdentifierDataMapper.allProductAvailableIdentifier();
				IHDebug.Logger.Info("IAPMAnager: Requesting ProductData: FoundIdentifiers: " + productIdentifiers.toJson());
				if(Application.platform == RuntimePlatform.IPhonePlayer)
        		{
					IHDebug.Logger.Info("IAPMAnager:requestAllProductData - Requesting ProductData" );
					StoreKitBinding.requestProductData( productIdentifiers );
        		}
        		else if (isAndroidPlattform())
					GoogleIABBase.queryInventory(productIdentifiers);
		}

		/// <summary>
		/// Starts a purchase on the current platform; nothing is returned, and the outcome arrives
		/// through the purchased, failed or cancelled events.
		/// </summary>
		public void purchaseProduct (IAPIdentifier iapIdentifier, int quantity)
		{
				IHDebug.Logger.Info("IAPManager:purchaseProduct " + iapIdentifier);
				if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
						StoreKitBinding.purchaseProduct (IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(iapIdentifier),1);
						IHDebug.Logger.Info("ASD"  + iapIdentifier);
				}
				else if(isAndroidPlattform())
				{	
					UnityEngine.Debug.Log("SKU:  " + IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(iapIdentifier));
					// Example: the last inventory query held an unconsumed purchase of product X.
					// Then no new purchase starts: X is consumed, and the consume success raises
					// ProductSuccessfullyPurchased(X, 1).
					if(isProductAlreadyPurchased(iapIdentifier))
					{
						UnityEngine.Debug.Log("Consuming Product");
						GoogleIABBase.consumeProduct(IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(iapIdentifier));
					}
					else
					{
						GoogleIABBase.purchaseProduct(IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(iapIdentifier));
					}
				}
				
				
		}
		
		/// <summary>
		/// Returns null when the platform has no store branch, the product list has not loaded, or
		/// the identifier is not in it; unlike price and title, it ignores isUnlimitedVersion.
		/// </summary>
		public string GetProductDescription(IAPIdentifier identifier){
				if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
					StoreKitProduct product = _GetProduct(identifier);
					if(product != null)
						return product.description;
				}
				else if (isAndroidPlattform())
				{
					GoogleSkuInfo product = _GetIABProduct(identifier);
					if(product!=null)
						return product.description;
				}
				return null;
		}
		
		/// <summary>
		/// iOS returns the store-formatted price and Android the SKU price string; both are null
		/// until the matching product list has loaded.
		/// </summary>
		public string GetProductPrice(IAPIdentifier identifier){
			if(isUnlimitedVersion)
				return "";
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				StoreKitProduct product =  _GetProduct(identifier);
				if(product != null)
	     			return product.formattedPrice;
			}
			else if (isAndroidPlattform())
			{
				GoogleSkuInfo product = _GetIABProduct(identifier);
				if(product!=null)
					return product.price;
			}
			return null;
		}

		/// <summary>
		/// Same lookup pattern as GetProductPrice, reading the product title instead.
		/// </summary>
		public string GetProductTitle(IAPIdentifier identifier){

			if(isUnlimitedVersion)
				return "";
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				StoreKitProduct product =  _GetProduct(identifier);
				if(product != null)
	     			return product.title;
			}
			else if (isAndroidPlattform())
			{
				GoogleSkuInfo product = _GetIABProduct(identifier);
				if(product!=null)
					return product.title;
			}
			return null;
		}
		
		/// <summary>
		/// iOS asks the binding for saved transactions on every call, while Android searches only
		/// the cache from the last inventory query. Any match returns true; other platforms always
		/// return false.
		/// </summary>
		public bool isProductAlreadyPurchased(IAPIdentifier iapIdentifier)
		{
				bool bResult = false;
				if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
						//Check Saves Transactions  if where previously purchased
						var savedTransactions=StoreKitBinding.getAllSavedTransactions();
						string productIdentifier = IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(iapIdentifier);
						if(savedTransactions != null && savedTransactions.Count > 0)
						{
								var foundTransaction = savedTransactions.Find (theStoreKitTransaction => theStoreKitTransaction.productIdentifier == productIdentifier);
								if(foundTransaction!=null)
								bResult=true;
						}
				}
				else if(isAndroidPlattform())
				{
					UnityEngine.Debug.Log("IAPIdentifier to Check: " + iapIdentifier);
					var savedTransactions=_savedTransactions;
					string productIdentifier = IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(iapIdentifier);
					UnityEngine.Debug.Log("IAPManager: CheckingProduct: " + productIdentifier);
					if(savedTransactions != null && savedTransactions.Count > 0)
					{
                    	var foundTransaction = savedTransactions.Find (theStoreKitTransaction => theStoreKitTransaction.productId == productIdentifier);
						if(foundTransaction != null)
						{
							UnityEngine.Debug.Log("Found matching transaction" + productIdentifier);
							bResult = true;
						}
						else
						{
							UnityEngine.Debug.Log("Found no matching transaction for: " + productIdentifier);
						}
					}
					else
					{
						UnityEngine.Debug.Log("IAPManager: No Transactions where found");
					}
				}
				return bResult;
		}
		#endregion
		
		
		#region Manage Purchase
		
		/// <summary>
		/// Calls the StoreKit restore without a platform check, then re-requests product data;
		/// restored purchases arrive through restoreTransactionsFinished as purchased events.
		/// </summary>
		public void restoreAllCompletedTransactions () 
		{
				IHDebug.Logger.Info("IAPManager:restoreAllCompletedTransactions");
				StoreKitBinding.restoreCompletedTransactions ();
				requestAllProductData();
		}
		#endregion

        #region helpers

		/// <summary>
		/// Empties the lists in place instead of nulling them; these are the list objects the
		/// plugin callbacks handed over. Afterwards the getters return null until a new product
		/// list replaces them.
		/// </summary>
		public void Clear(){
            if(_savedTransactions != null)
                _savedTransactions.Clear();
		
            if(_Products != null)
                _Products.Clear();
				
            if(_IABProducts != null)
                _IABProducts.Clear();
		}
        #endregion
        #region IHDebug
        /// <summary>
        /// Nested logging helper used by most methods here; it tags messages with [INFO] or
        /// [WARNING] before passing them to Unity's Debug log.
        /// </summary>
        public class IHDebug{
            public class Logger{
                public static void Info(string debugString){
                    Debug.Log("[INFO] "+ debugString);
                }
                public static void Warn(string debugString){
                    Debug.LogWarning("[WARNING] "+ debugString);

                }
            }
        }
        #endregion
		}
}
