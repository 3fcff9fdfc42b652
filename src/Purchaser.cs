/*
 * Registers six consumable diamond products with Unity IAP in Start and keeps the store controller
 * that OnInitialized hands back. Until the controller arrives, prices read as empty and buy calls
 * only log. The per-pack buttons and price getters all find their product by diamond count through
 * ProductId. ProcessPurchase maps the bought id back to its pack in the same way.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Diamond packs through Unity IAP. A processed purchase adds the pack's diamonds to DiamondCount,
/// turns ads off and refreshes the open purchase panel's coin and diamond texts.
/// </summary>
public class Purchaser : SingletonBehaviour<Purchaser>, IStoreListener
{
	private IStoreController storeController;

	/// <summary>
	/// Start registers only these sizes, and ProcessPurchase credits only ids built from them.
	/// </summary>
	private static readonly int[] diamondPacks = { 90, 500, 1200, 2500, 6500, 14000 };

	private static string ProductId(int diamonds)
	{
		// For example, the 90 pack becomes "diamonds_90"; the store's product ids must match this
		// form.
		return "diamonds_" + diamonds;
	}

	void Start()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (int pack in diamondPacks) {
			builder.AddProduct(ProductId(pack), ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public void Buy90Diamonds() { BuyProduct(90); }
	public void Buy500Diamonds() { BuyProduct(500); }
	public void Buy1200Diamonds() { BuyProduct(1200); }
	public void Buy2500Diamonds() { BuyProduct(2500); }
	public void Buy6500Diamonds() { BuyProduct(6500); }
	public void Buy14000Diamonds() { BuyProduct(14000); }

	public string GetLocalPrice90Diamonds() { return LocalPrice(90); }
	public string GetLocalPrice500Diamonds() { return LocalPrice(500); }
	public string GetLocalPrice1200Diamonds() { return LocalPrice(1200); }
	public string GetLocalPrice2500Diamonds() { return LocalPrice(2500); }
	public string GetLocalPrice6500Diamonds() { return LocalPrice(6500); }
	public string GetLocalPrice14000Diamonds() { return LocalPrice(14000); }

	private string LocalPrice(int diamonds)
	{
		// storeController is null until OnInitialized runs, so both a store not yet ready and an
		// unknown id give an empty string.
		Product product = storeController == null ? null : storeController.products.WithID(ProductId(diamonds));
		return product == null ? string.Empty : product.metadata.localizedPriceString;
	}

	private void BuyProduct(int diamonds)
	{
		Product product = storeController == null ? null : storeController.products.WithID(ProductId(diamonds));
		if (product != null && product.availableToPurchase) {
			Debug.Log("Purchasing product: " + product.definition.id);
			storeController.InitiatePurchase(product);
		} else {
			Debug.Log("BuyProduct: product not found or store not initialized");
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("IAP initialization failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		foreach (int pack in diamondPacks) {
			if (args.purchasedProduct.definition.id == ProductId(pack)) {
				// The pack size is added to the stored count: 500 held plus the 500 pack stores
				// 1000.
				EncryptedPlayerPrefs.SetInt("DiamondCount", EncryptedPlayerPrefs.GetInt("DiamondCount", 0) + pack);
				EncryptedPlayerPrefs.SetInt("ShowAd", 0);
				SingletonBehaviour<SoundController>.instance.PlayDiamondBuy();
				foreach (IAPPanelScript panel in FindObjectsOfType(typeof(IAPPanelScript)) as IAPPanelScript[]) {
					panel.SetCoinText();
					panel.SetDiamondText();
				}
			}
		}
		// Complete tells IAP the purchase is finished, so it is not delivered again.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log("Purchase failed: " + product.definition.id + ", " + failureReason);
	}
}
