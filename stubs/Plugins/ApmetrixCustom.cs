// Stand-in for the Apmetrix analytics plug-in (the game's ApmetrixCustom wrapper). Nothing is sent anywhere:
// each call is written to the log.
using UnityEngine;

public static class ApmetrixCustom
{
	public static void logEvent(int level, string[] values)
	{
		Debug.Log("[Apmetrix] event (" + level + "): " + string.Join(", ", values ?? new string[0]));
	}

	public static void inApPurchase(int quantity, string sku, string store, float amount, string transactionId, string receipt)
	{
		Debug.LogFormat("[Apmetrix] in-app purchase: {0} x {1} from {2}, {3} ({4}, {5})", quantity, sku, store, amount, transactionId, receipt);
	}
}
