// Stand-in for the Unibill billing plugin (Unibiller, PurchasableItem), written for running the game outside the app store.
// It answers unpaid: a purchase request is recorded and never completes, and every count is 0, unless a
// test's own call (CompletePurchaseForTest, SetOwnedInStoreForTest) says otherwise.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchasableItem {
    public PurchasableItem(string id) { Id = id; }
    public string Id { get; private set; }
    public override string ToString() { return Id; }
}

public static class Unibiller {
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchasableItem> onPurchaseComplete;

    // The catalogue: the items the game asks for are made on demand (the store's inventory file is not here).
    private static readonly Dictionary<string, PurchasableItem> _items = new Dictionary<string, PurchasableItem>();
    private static readonly Dictionary<string, int> _counts = new Dictionary<string, int>();
    private static readonly HashSet<string> _ownedInStore = new HashSet<string>();

    /// <summary>Purchase requests the game made (item ids), in order.</summary>
    public static readonly List<string> PurchaseRequests = new List<string>();
    public static int RestoreRequests { get; private set; }
    public static bool Initialised { get; private set; }

    static Unibiller() { Engine.ResetStatics += ResetState; }

    private static void ResetState() {
        onTransactionsRestored = null; onPurchaseComplete = null;
        _items.Clear(); _counts.Clear(); _ownedInStore.Clear(); PurchaseRequests.Clear();
        RestoreRequests = 0; Initialised = false;
    }

    public static void Initialise(IList<PurchasableItem> items = null) {
        if (items != null) foreach (var i in items) _items[i.Id] = i;
        Initialised = true;
        Debug.Log("Unibiller: initialised");
    }

    public static PurchasableItem GetPurchasableItemById(string id) {
        if (id == null) return null;
        if (!_items.TryGetValue(id, out var item)) _items[id] = item = new PurchasableItem(id);
        return item;
    }

    public static int GetPurchaseCount(PurchasableItem item) {
        return item != null && _counts.TryGetValue(item.Id, out int n) ? n : 0;
    }

    public static void initiatePurchase(string id, string payload) {
        PurchaseRequests.Add(id);
        Debug.Log("Unibiller: purchase requested: " + id + " (unpaid, it does not complete)");
    }

    /// <summary>Restoring reports success with whatever the store account owns (nothing by default).</summary>
    public static void restoreTransactions() {
        RestoreRequests++;
        foreach (var id in _ownedInStore)
            if (!_counts.ContainsKey(id) || _counts[id] == 0) _counts[id] = 1;
        Debug.Log("Unibiller: transactions restored (" + _ownedInStore.Count + " owned)");
        onTransactionsRestored?.Invoke(true);
    }

    // --- test side -----------------------------------------------------------------------------
    /// <summary>The store completes a purchase of the item: it counts as bought and onPurchaseComplete is raised.</summary>
    public static void CompletePurchaseForTest(string id) {
        var item = GetPurchasableItemById(id);
        _ownedInStore.Add(id);
        _counts[id] = GetPurchaseCount(item) + 1;
        Debug.Log("Unibiller: purchase completed: " + id);
        onPurchaseComplete?.Invoke(item);
    }

    /// <summary>The store account owns the item (bought earlier or elsewhere): it is counted here only after restoreTransactions.</summary>
    public static void SetOwnedInStoreForTest(string id) { _ownedInStore.Add(id); }
}
