// Stand-in for the Fiksu app-marketing plug-in. Nothing is sent anywhere: each purchase report is written to the log.
using UnityEngine;

public static class Fiksu
{
	public enum FiksuPurchaseEvent { EVENT1, EVENT2, EVENT3, EVENT4 }

	public static void UploadPurchase(FiksuPurchaseEvent purchaseEvent, double price, string currency)
	{
		Debug.LogFormat("[Fiksu] purchase {0}: {1} {2}", purchaseEvent, price, currency);
	}
}
