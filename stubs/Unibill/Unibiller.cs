// Stand-in for Unibill (the in-app billing plug-in). There is no store: Initialise reports ready at
// once with the catalogue the host registered; a purchase the game starts never completes on its own but answers
// unpaid (onPurchaseFailed); only a test's own call, Unibiller.CompletePurchaseForTest, completes
// one and raises onPurchaseComplete with the item and its receipt.
using System;
using System.Collections.Generic;
using System.Linq;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public partial class PurchasableItem
{
    public PurchasableItem(string id, string title, string localizedPriceString, decimal priceInLocalCurrency)
    {
        Id = id; localizedTitle = title; this.localizedPriceString = localizedPriceString; this.priceInLocalCurrency = priceInLocalCurrency;
    }
    public string Id { get; }
    public string localizedTitle { get; }
    public string localizedPriceString { get; }
    public decimal priceInLocalCurrency { get; }
    /// <summary>The store's receipt of the last completed purchase of this item (empty until then).</summary>
    public string receipt { get; internal set; } = "";
    public override string ToString() => Id;
}

public static partial class Unibiller
{
    /// <summary>The catalogue: the store's products with prices in the store's format, as the host registers them (Initialise or AddProduct).</summary>
    static readonly List<PurchasableItem> items = new List<PurchasableItem>();

    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchasableItem> onPurchaseFailed;

    public static bool Initialised { get; private set; }
    /// <summary>Stand-in recorder: the product ids of every purchase started, oldest first.</summary>
    public static readonly List<string> PurchasesStarted = new List<string>();

    public static PurchasableItem[] AllPurchasableItems => items.ToArray();

    /// <summary>Reports ready at once. Extra items given here join the catalogue.</summary>
    public static void Initialise(List<PurchasableItem> runtimeProducts = null)
    {
        if (runtimeProducts != null)
            foreach (var p in runtimeProducts) if (GetPurchasableItemById(p.Id) == null) items.Add(p);
        Initialised = true;
        onBillerReady?.Invoke(UnibillState.SUCCESS);
    }

    /// <summary>Host hook (stand-in member): registers a product the store sells.</summary>
    public static void AddProduct(string id, string title, decimal price)
    {
        if (GetPurchasableItemById(id) == null) items.Add(new PurchasableItem(id, title, price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " RUB", price));
    }

    public static PurchasableItem GetPurchasableItemById(string id) => items.FirstOrDefault(i => i.Id == id);

    /// <summary>Records the request and answers unpaid: the player never pays here.</summary>
    public static void initiatePurchase(string purchasableId, string developerPayload = "")
    {
        PurchasesStarted.Add(purchasableId);
        onPurchaseFailed?.Invoke(GetPurchasableItemById(purchasableId));
    }

    /// <summary>Test hook (stand-in member): completes a purchase of the item with the given receipt.</summary>
    public static void CompletePurchaseForTest(string id, string receipt)
    {
        var item = GetPurchasableItemById(id) ?? throw new ArgumentException("unknown product id " + id);
        item.receipt = receipt;
        onPurchaseComplete?.Invoke(item);
    }
}

namespace Unibill
{
    /// <summary>Errors the billing plug-in can report (its namespace, which CurrencyShopHandler imports).</summary>
    public enum UnibillError { NONE, BILLER_NOT_READY, UNIBILL_UNKNOWN_PRODUCT_ID, PURCHASE_CANCELLED }
}
