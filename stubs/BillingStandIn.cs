// Stands in for the store's billing: billing is not rebuilt; the full version is not owned and a purchase answers unpaid.
using System;

public static class Billing {
	static bool owned;	// only a test's own call (SetPaidForTest) makes it true

	public static bool IsFullVersionOwned() { return owned; }

	public static void Purchase(string productId, Action<bool> callback) {
		Console.WriteLine("Billing: purchase of " + productId + " answered " + (owned ? "paid" : "unpaid"));
		if (callback != null) callback(owned);
	}

	public static void SetPaidForTest(bool paid) { owned = paid; }

	public static void Reset() { owned = false; }
}
