/*
 * Starts the unlock purchase through Unibiller with the product ID from AppController.
 */
using System;
using UnityEngine;

public class Purchaser : MonoBehaviour{
	public void PurchaseWishWriterUnlock()
    {
        Unibiller.initiatePurchase(AppController.UnlockPurchaseId,String.Empty);
	}
}
